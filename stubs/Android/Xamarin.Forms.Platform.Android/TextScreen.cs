// Stand-in for the phone's display and touch: prints the page shown and takes typed commands on the console.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class TextScreen
    {
        private const string Help = "commands: tap N | type N text | pick N index | toggle N | date N yyyy-MM-dd | menu | menu N | back | yes | no | quit";

        private static readonly BlockingCollection<(SendOrPostCallback, object)> Queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private static readonly Thread Ui = new Thread(Pump) { IsBackground = true, Name = "UI" };
        private static readonly ConditionalWeakTable<Element, IScreenRenderer> Renderers = new ConditionalWeakTable<Element, IScreenRenderer>();
        private static readonly ConditionalWeakTable<Element, Dictionary<object, Element>> ItemViews = new ConditionalWeakTable<Element, Dictionary<object, Element>>();
        private static readonly List<object> Numbered = new List<object>();
        private static readonly Dictionary<Element, ListItem> ItemOf = new Dictionary<Element, ListItem>();
        private static int pending;
        private static int outstanding;
        private static long lastWork;
        private static volatile object waiting;
        private static Page shown;
        private static Page under;
        private static Input input;

        internal static bool IsUiThread => Thread.CurrentThread == Ui;

        internal static void Post(Action action) => Post(_ => action(), null);

        internal static void Print(string text) => Console.Out.WriteLine(text);

        internal static void Quit() => Environment.Exit(0);

        // Runs the app: start on the UI thread, then a screen after each command until quit or the end of the input.
        public static void Run(Action start)
        {
            input = new Input(Console.In, Thread.CurrentThread);
            Console.SetIn(input);
            Ui.Start();
            Post(start);
            bool redraw = true;
            while (true)
            {
                Settle();
                Console.Out.Write(OnUi(() => Guard(() => Render(redraw), "")) + "> ");
                Console.Out.Flush();
                string line = Console.ReadLine();
                if (line == null || line.Trim() == "quit")
                {
                    break;
                }
                redraw = OnUi(() => Guard(() => Execute(line.Trim()), true));
            }
        }

        internal static void Show(Application app)
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(app, Page.AlertSignalName, (page, args) =>
            {
                Print($"[{args.Title}] {args.Message}");
                if (args.Accept != null && args.Cancel != null)
                {
                    waiting = args;
                }
                else
                {
                    // An alert with a single button resolves at once, true when it has no cancel
                    // text, without a typed answer; on the phone the await lasts until that button
                    // is tapped.
                    args.SetResult(args.Cancel == null);
                }
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(app, Page.ActionSheetSignalName, (page, args) => waiting = args);
            MessagingCenter.Subscribe<Page, PromptArguments>(app, Page.PromptSignalName, (page, args) => waiting = args);
            app.SendStart();
        }

        private static void Post(SendOrPostCallback callback, object state)
        {
            Interlocked.Increment(ref pending);
            Queue.Add((callback, state));
        }

        private static T OnUi<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task.Result;
        }

        private static void Pump()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var (callback, state) in Queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                    if (Queue.Count == 0)
                    {
                        Follow();
                    }
                }
                catch (Exception ex)
                {
                    Print("! " + Failure(ex));
                }
                finally
                {
                    lastWork = Environment.TickCount64;
                    Interlocked.Decrement(ref pending);
                }
            }
        }

        private static string Failure(Exception ex)
        {
            while ((ex is AggregateException || ex is System.Reflection.TargetInvocationException) && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex.GetType().Name + ": " + ex.Message;
        }

        // Waits until the app is idle: no work queued, no async operation open, or a question or a device prompt waits.
        private static void Settle()
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < 20000)
            {
                Thread.Sleep(20);
                if (input.Others > 0)
                {
                    clock.Restart();
                }
                else if (pending == 0 && (waiting != null || outstanding <= 0 && Environment.TickCount64 - lastWork >= 150))
                {
                    return;
                }
            }
            Print("(still working)");
        }

        // The page shown changed: the old one disappears, the new one appears, as the phone's renderers do. A modal page
        // is a popup, which the phone shows as a dialog: the page under it (under) neither disappears nor
        // appears again for it.
        private static void Follow()
        {
            for (int i = 0; i < 10 && Current() != shown; i++)
            {
                var old = shown;
                shown = Current();
                bool popup = shown != null && Application.Current.MainPage.Navigation.ModalStack.Contains(shown);
                if (popup && under == null)
                {
                    under = old;
                }
                else
                {
                    old?.SendDisappearing();
                }
                if (!popup && under != shown)
                {
                    under?.SendDisappearing();
                }
                if (shown != null && shown != under)
                {
                    Application.Current.MainPage.IsPlatformEnabled = true;
                    shown.IsPlatformEnabled = true;
                    shown.SendAppearing();
                }
                if (!popup)
                {
                    under = null;
                }
            }
        }

        private static Page Current()
        {
            var main = Application.Current?.MainPage;
            var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            if (page is Shell shell)
            {
                var content = shell.CurrentItem?.CurrentItem?.CurrentItem;
                return shell.CurrentPage ?? (content == null ? shell : ((IShellContentController)content).GetOrCreateContent());
            }
            return page is NavigationPage navigation ? navigation.CurrentPage : page;
        }

        private static string Render(bool full)
        {
            Follow();
            switch (waiting)
            {
                case AlertArguments alert:
                    return $"  yes = {alert.Accept}, no = {alert.Cancel}\n";
                case ActionSheetArguments sheet:
                    return $"[{sheet.Title}]\n" + string.Concat(Choices(sheet).Select((b, i) => $"  pick {i + 1}: {b}\n")) + $"  no = {sheet.Cancel}\n";
                case PromptArguments prompt:
                    return $"[{prompt.Title}] {prompt.Message}\n  yes <text> = {prompt.Accept}, no = {prompt.Cancel}\n";
            }
            if (!full || shown == null)
            {
                return "";
            }
            Numbered.Clear();
            ItemOf.Clear();
            var text = new StringBuilder($"=== {shown.GetType().Name}{(string.IsNullOrEmpty(shown.Title) ? "" : ": " + shown.Title)} ===\n");
            if (shown.ToolbarItems.Count > 0)
            {
                text.AppendLine("toolbar: " + string.Join("  ", shown.ToolbarItems.Select(t => $"{Add(t)}: [{(string.IsNullOrEmpty(t.Text) ? Source(t.IconImageSource) : t.Text)}]")));
            }
            foreach (var child in ((IElementController)shown).LogicalChildren)
            {
                Visit(child, text, "");
            }
            return text.ToString();
        }

        private static int Add(object target)
        {
            Numbered.Add(target);
            return Numbered.Count;
        }

        private static void Visit(Element element, StringBuilder text, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            string line = Describe(element);
            if (line != null)
            {
                text.AppendLine($"{indent}{Add(element)}: {line}");
            }
            if (element is ListView || element is ItemsView)
            {
                Items(element, text, indent + "  ");
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Visit(child, text, indent);
            }
        }

        private static string Describe(Element element)
        {
            var handler = Registrar.Registered.GetHandlerType(element.GetType());
            if (element is VisualElement visual && handler != null && typeof(IScreenRenderer).IsAssignableFrom(handler))
            {
                var renderer = Renderers.GetValue(element, e =>
                {
                    var made = (IScreenRenderer)Activator.CreateInstance(handler, global::Android.App.Application.Context);
                    made.SetElement(visual);
                    return made;
                });
                return $"[{element.GetType().Name}] {renderer.Shown()}";
            }
            string disabled = element is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case Label label:
                    string value = label.FormattedText?.ToString() ?? label.Text;
                    return string.IsNullOrEmpty(value) ? null : value;
                case Entry entry:
                    return $"[entry {entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}]{disabled}";
                case Editor editor:
                    return $"[editor {editor.Placeholder}: {editor.Text}]{disabled}";
                case SearchBar search:
                    return $"[search {search.Placeholder}: {search.Text}]{disabled}";
                case Button button:
                    return $"[button {(string.IsNullOrEmpty(button.Text) ? Source(button.ImageSource) : button.Text)}]{disabled}";
                case ImageButton imageButton:
                    return $"[button {Source(imageButton.Source)}]{disabled}";
                case Switch toggle:
                    return $"[switch {(toggle.IsToggled ? "on" : "off")}]{disabled}";
                case CheckBox check:
                    return $"[{(check.IsChecked ? "x" : " ")}]{disabled}";
                case Picker picker:
                    var items = picker.Items.Select((item, i) => $"{i} {item}");
                    return $"[picker {picker.Title}: {(picker.SelectedIndex < 0 ? "" : picker.Items[picker.SelectedIndex])}] ({string.Join(", ", items)}){disabled}";
                case DatePicker date:
                    return $"[date {date.Date:yyyy-MM-dd}]{disabled}";
                case Image image:
                    return $"[image {Source(image.Source)}]";
                case WebView web:
                    return $"[web {(web.Source as UrlWebViewSource)?.Url ?? (web.Source is HtmlWebViewSource ? "html" : "")}]";
                case ActivityIndicator busy:
                    return busy.IsRunning ? "[busy]" : null;
                case RefreshView refresh:
                    return refresh.IsRefreshing ? "[refreshing]" : null;
                case View view when view.GestureRecognizers.Any(g => g is TapGestureRecognizer || g is DropGestureRecognizer):
                    return view.GestureRecognizers.Any(g => g is DropGestureRecognizer) ? "[drop here]" : "[tap]";
            }
            var toString = element.GetType().GetMethod(nameof(ToString), Type.EmptyTypes);
            return toString.DeclaringType.Assembly != typeof(Element).Assembly && toString.DeclaringType != typeof(object) ? element.ToString() : null;
        }

        private static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    return font.Glyph;
                case null:
                    return "";
                default:
                    return "image";
            }
        }

        // Each item's template filled with the item, its views kept per item so taps and state stay with them.
        private static void Items(Element list, StringBuilder text, string indent)
        {
            var listView = list as ListView;
            var itemsView = list as ItemsView;
            bool grouped = listView?.IsGroupingEnabled ?? (list as GroupableItemsView)?.IsGrouped ?? false;
            var source = (listView != null ? listView.ItemsSource : itemsView.ItemsSource)?.Cast<object>().ToList() ?? new List<object>();
            var views = ItemViews.GetValue(list, l => new Dictionary<object, Element>());
            if (source.Count == 0 && itemsView?.EmptyView is string empty)
            {
                text.AppendLine(indent + empty);
            }
            for (int g = 0; g < source.Count; g++)
            {
                var members = grouped ? ((IEnumerable)source[g]).Cast<object>().ToList() : new List<object> { source[g] };
                if (grouped)
                {
                    var header = listView?.GroupHeaderTemplate ?? (list as GroupableItemsView)?.GroupHeaderTemplate;
                    if (header != null)
                    {
                        Visit(Make(list, header, source[g], views, "header"), text, indent);
                    }
                    else
                    {
                        var cell = new TextCell { BindingContext = source[g] };
                        if (listView?.GroupDisplayBinding is Binding display)
                        {
                            cell.SetBinding(TextCell.TextProperty, new Binding(display.Path, converter: display.Converter));
                        }
                        text.AppendLine($"{indent}-- {cell.Text ?? source[g].ToString()} --");
                    }
                }
                for (int i = 0; i < members.Count; i++)
                {
                    var template = listView != null ? listView.ItemTemplate : itemsView.ItemTemplate;
                    var view = Make(list, template, members[i], views, null);
                    var item = new ListItem { List = list, Item = members[i], View = view, Group = grouped ? g : -1, Index = grouped ? i : g };
                    ItemOf[view] = item;
                    string line = view is TextCell textCell ? $"- {textCell.Text}{(string.IsNullOrEmpty(textCell.Detail) ? "" : " / " + textCell.Detail)}" : "-";
                    text.AppendLine($"{indent}{Add(item)}: {line}");
                    Visit(view is ViewCell viewCell ? viewCell.View : view, text, indent + "  ");
                }
            }
        }

        private static Element Make(Element list, DataTemplate template, object item, Dictionary<object, Element> views, string kind)
        {
            var key = kind == null ? item : (kind, item);
            if (item != null && views.TryGetValue(key, out var made))
            {
                return made;
            }
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, list);
            }
            made = template?.CreateContent() as Element ?? (list is ListView ? new TextCell { Text = item?.ToString() } : (Element)new Label { Text = item?.ToString() });
            made.BindingContext = item;
            made.Parent = list;
            if (item != null)
            {
                views[key] = made;
            }
            return made;
        }

        private static T Guard<T>(Func<T> func, T failed)
        {
            try
            {
                return func();
            }
            catch (Exception ex)
            {
                Print("! " + Failure(ex));
                return failed;
            }
        }

        private static bool Execute(string line)
        {
            var parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return true;
            }
            string verb = parts[0].ToLowerInvariant();
            int n = parts.Length > 1 && int.TryParse(parts[1], out var number) ? number : 0;
            object target = n >= 1 && n <= Numbered.Count ? Numbered[n - 1] : null;
            string rest = parts.Length > 2 ? parts[2] : "";
            if (waiting != null)
            {
                return Answer(verb, n, line.Substring(parts[0].Length).Trim());
            }
            switch (verb)
            {
                case "tap" when target != null:
                    return Tap(target);
                case "type" when target is InputView view:
                    TypeText(view, parts.Length > 2 ? rest : "");
                    return true;
                case "pick" when target is Picker picker && int.TryParse(rest, out int index) && index >= 0 && index < picker.Items.Count:
                    picker.SelectedIndex = index;
                    return true;
                case "toggle" when target is Switch || target is CheckBox:
                    return Tap(target);
                case "date" when target is DatePicker date && DateTime.TryParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day):
                    date.Date = day;
                    return true;
                case "menu":
                    return Menu(n);
                case "back":
                    Back();
                    return true;
            }
            Print(target == null && n > 0 ? $"no element {n}" : Help);
            return false;
        }

        private static bool Answer(string verb, int n, string text)
        {
            var choice = waiting;
            switch (choice)
            {
                case AlertArguments alert when verb == "yes" || verb == "no":
                    waiting = null;
                    alert.SetResult(verb == "yes");
                    return true;
                case ActionSheetArguments sheet when verb == "no" || verb == "pick" && n >= 1 && n <= Choices(sheet).Count:
                    waiting = null;
                    sheet.SetResult(verb == "no" ? sheet.Cancel : Choices(sheet)[n - 1]);
                    return true;
                case PromptArguments prompt when verb == "yes" || verb == "no":
                    waiting = null;
                    prompt.SetResult(verb == "yes" ? text : null);
                    return true;
            }
            Print(choice is ActionSheetArguments ? "answer first: pick N or no" : "answer first: yes or no");
            return false;
        }

        private static List<string> Choices(ActionSheetArguments sheet)
        {
            return (sheet.Buttons ?? Enumerable.Empty<string>()).Concat(sheet.Destruction == null ? new string[0] : new[] { sheet.Destruction }).ToList();
        }

        // A touch: the control's own action, else the item of a list, else the nearest tap or drop gesture above it.
        private static bool Tap(object target)
        {
            if (target is VisualElement visual && !visual.IsEnabled)
            {
                Print("(disabled)");
                return false;
            }
            switch (target)
            {
                case MenuItem item:
                    ((IMenuItemController)item).Activate();
                    return true;
                // Only Clicked is raised here; a touch on the phone also raises Pressed and
                // Released around it.
                case Button button:
                    ((IButtonController)button).SendClicked();
                    return true;
                case ImageButton imageButton:
                    imageButton.SendClicked();
                    return true;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return true;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    return true;
                case ListItem item:
                    item.Tap();
                    return true;
            }
            for (var element = target as Element; element != null; element = element.Parent)
            {
                if (ItemOf.TryGetValue(element, out var item))
                {
                    item.Tap();
                    return true;
                }
                var gestures = (element as View)?.GestureRecognizers ?? new List<IGestureRecognizer>();
                foreach (var tap in gestures.OfType<TapGestureRecognizer>())
                {
                    // Every tap recognizer fires, whatever its NumberOfTapsRequired; on the phone
                    // a single touch fires only those that ask for one tap.
                    tap.SendTapped((View)element);
                }
                foreach (var drop in gestures.OfType<DropGestureRecognizer>())
                {
                    // Only the drop command runs, with no drag before it and no Drop event raised,
                    // unlike a real drop.
                    drop.DropCommand?.Execute(drop.DropCommandParameter);
                }
                if (gestures.Any(g => g is TapGestureRecognizer || g is DropGestureRecognizer))
                {
                    return true;
                }
            }
            Print("(nothing happens)");
            return false;
        }

        // Typing focuses the field, sets its text as the keyboard would, completes and leaves it.
        private static void TypeText(InputView view, string text)
        {
            var controller = (IElementController)view;
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            // The whole text arrives as one change, so TextChanged fires once; a phone keyboard
            // changes the text a character at a time.
            controller.SetValueFromRenderer(InputView.TextProperty, text);
            switch (view)
            {
                case Entry entry:
                    ((IEntryController)entry).SendCompleted();
                    break;
                case Editor editor:
                    editor.SendCompleted();
                    break;
                case SearchBar search:
                    ((ISearchBarController)search).OnSearchButtonPressed();
                    break;
            }
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        private static bool Menu(int n)
        {
            if (!(Application.Current.MainPage is Shell shell))
            {
                Print("(no flyout)");
                return false;
            }
            var menu = ((IShellController)shell).GenerateFlyoutGrouping().SelectMany(g => g).ToList();
            if (n == 0)
            {
                for (int i = 0; i < menu.Count; i++)
                {
                    Print($"  menu {i + 1}: {(menu[i] as BaseShellItem)?.Title ?? (menu[i] as MenuItem)?.Text}");
                }
                return false;
            }
            if (n > menu.Count)
            {
                Print($"no menu item {n}");
                return false;
            }
            ((IShellController)shell).OnFlyoutItemSelected(menu[n - 1]);
            return true;
        }

        // The back key: a modal page (a popup) first, then the Shell's stack; on the root nothing happens.
        private static void Back()
        {
            var main = Application.Current.MainPage;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                {
                    main.Navigation.PopModalAsync();
                }
            }
            else if (!main.SendBackButtonPressed())
            {
                Print("(nothing to go back to)");
            }
        }

        private class ListItem
        {
            public Element List;
            public object Item;
            public Element View;
            public int Group;
            public int Index;

            public void Tap()
            {
                if (List is ListView listView)
                {
                    if (Group < 0)
                    {
                        listView.NotifyRowTapped(Index, View as Cell);
                    }
                    else
                    {
                        listView.NotifyRowTapped(Group, Index, View as Cell);
                    }
                }
                else if (List is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
                {
                    // Any selection mode other than None sets SelectedItem; on the phone, a tap in
                    // Multiple mode adds to SelectedItems instead.
                    selectable.SelectedItem = Item;
                }
            }
        }

        private class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => TextScreen.Post(d, state);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsUiThread)
                {
                    d(state);
                }
                else
                {
                    OnUi(() => { d(state); return true; });
                }
            }

            public override void OperationStarted() => Interlocked.Increment(ref outstanding);

            public override void OperationCompleted() => Interlocked.Decrement(ref outstanding);

            public override SynchronizationContext CreateCopy() => this;
        }

        // Console input shared by the screen's commands and the device stand-ins' prompts; counts the prompts waiting.
        private class Input : System.IO.TextReader
        {
            private readonly System.IO.TextReader inner;
            private readonly Thread main;
            public int Others;

            public Input(System.IO.TextReader inner, Thread main)
            {
                this.inner = inner;
                this.main = main;
            }

            public override int Peek() => inner.Peek();

            public override int Read() => inner.Read();

            public override string ReadLine()
            {
                if (Thread.CurrentThread == main)
                {
                    return inner.ReadLine();
                }
                Interlocked.Increment(ref Others);
                try
                {
                    return inner.ReadLine();
                }
                finally
                {
                    Interlocked.Decrement(ref Others);
                }
            }
        }
    }
}
