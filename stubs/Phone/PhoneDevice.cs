// The device stand-in: it starts the app's launcher activity (the Activity marked MainLauncher) on the UI
// thread, shows the top of the screen (an alert over a popup over a modal page over the main page) as an
// indented list of the visible elements with their x:Name and text, and carries out the user's gestures:
// tap, type, item, back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Phone
{
    public class PhoneDevice
    {
        public UiLoop Ui { get; } = new UiLoop();
        public FormsAppCompatActivity Activity { get; private set; }

        readonly Dictionary<(object, object), View> _itemViews = new Dictionary<(object, object), View>();
        readonly Dictionary<ListView, HashSet<object>> _rows = new Dictionary<ListView, HashSet<object>>();
        Dictionary<object, string> _names = new Dictionary<object, string>();
        List<(Element element, int depth)> _shown = new List<(Element, int)>();

        public void Start()
        {
            // The device trusts this machine's own https (the backend stand-in's certificate), as a test phone with the
            // backend's certificate installed does; other hosts are checked as usual.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (request, certificate, chain, errors) =>
                errors == System.Net.Security.SslPolicyErrors.None || request is System.Net.HttpWebRequest r && r.RequestUri.IsLoopback;
            var assembly = Assembly.Load("belleno.Droid");
            var launcher = assembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Ui.Invoke(() =>
            {
                    Activity = (FormsAppCompatActivity)System.Activator.CreateInstance(launcher);
                    Activity.PerformCreate(null);
            });
        }

        public bool WaitIdle(int timeoutMs = 30000, int quietMs = 300)
        {
            var end = Environment.TickCount64 + timeoutMs;
            while (!Ui.IsIdle(quietMs))
            {
                if (Environment.TickCount64 > end)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        // Waits until the screen shows the text (or the timeout passes) and returns the screen.
        public string WaitFor(string text, int timeoutMs = 30000)
        {
            var end = Environment.TickCount64 + timeoutMs;
            string screen;
            while (!(screen = Screen()).Contains(text) && Environment.TickCount64 < end)
                Thread.Sleep(50);
            return screen;
        }

        public Page TopPage => Ui.Invoke(() =>
            (Page)PopupNavigation.Instance.PopupStack.LastOrDefault()
            ?? Activity.Platform.ModalStack.LastOrDefault()
            ?? Activity.Application.MainPage);

        public string Screen() => Ui.Invoke(() =>
        {
            var sb = new StringBuilder();
            var alert = HeadlessPlatform.Alerts.LastOrDefault();
            if (alert != null)
            {
                sb.AppendLine($"ALERT {alert.Title}: {alert.Message}");
                foreach (var button in new[] { alert.Cancel, alert.Accept }.Where(b => b != null))
                    sb.AppendLine($"  [{button}]");
                return sb.ToString();
            }
            var page = TopPage;
            _names = new Dictionary<object, string>();
            _shown = new List<(Element, int)>();
            CollectNames(page);
            sb.AppendLine($"== {page.GetType().Name}" + (string.IsNullOrEmpty(page.Title) ? "" : $" \"{page.Title}\""));
            Render(page, 1, sb);
            return sb.ToString();
        });

        void CollectNames(object root)
        {
            for (var type = root.GetType(); type != null && type != typeof(Page); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(root) is Element e && !_names.ContainsKey(e))
                        _names[e] = field.Name;
        }

        void CollectScopeNames(Element element)
        {
            if (element is BindableObject b && NameScope.GetNameScope(b) is NameScope scope
                && typeof(NameScope).GetField("_names", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(scope) is Dictionary<string, object> names)
                foreach (var pair in names)
                    _names.TryAdd(pair.Value, pair.Key);
        }

        // An element is named by its x:Name, else by its AutomationId (Android's content description).
        string Name(Element e) => _names.TryGetValue(e, out var name) ? name : e.AutomationId;

        static bool Tappable(Element e) => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        void Render(Element element, int depth, StringBuilder sb)
        {
            CollectScopeNames(element);
            if (element is VisualElement ve && !ve.IsVisible)
                return;
            var name = Name(element);
            string value = Describe(element);
            bool line = value != null || (name != null && Tappable(element));
            if (line)
            {
                _shown.Add((element, depth));
                sb.Append(' ', depth * 2).Append(Tappable(element) ? "> " : "").Append(name == null ? "" : name + " ").AppendLine(value ?? "");
                depth++;
            }
            foreach (var (child, childDepth) in Children(element, depth))
                Render(child, childDepth, sb);
        }

        // Icon-font glyphs (private use area) are shown as \uXXXX, the form a command names them by.
        static string Text(Label label) => Glyphs(label.FormattedText?.ToString() ?? label.Text);

        static string Glyphs(string text) => text == null ? null
            : string.Concat(text.Select(c => c >= '\uE000' && c <= '\uF8FF' ? $"\\u{(int)c:X4}" : c.ToString()));

        static string Describe(Element e) => e switch
        {
            Label l when !string.IsNullOrEmpty(Text(l)) => $"\"{Text(l)}\"",
            Button b => $"[{b.Text}]",
            Entry en => $"<entry \"{en.Text}\"" + (string.IsNullOrEmpty(en.Placeholder) ? ">" : $" ({en.Placeholder})>"),
            Editor ed => $"<editor \"{ed.Text}\"" + (string.IsNullOrEmpty(ed.Placeholder) ? ">" : $" ({ed.Placeholder})>"),
            SearchBar s => $"<search \"{s.Text}\" ({s.Placeholder})>",
            CheckBox c => c.IsChecked ? "[x]" : "[ ]",
            Switch sw => sw.IsToggled ? "(on)" : "(off)",
            Picker p => $"<picker \"{(p.SelectedIndex >= 0 ? p.Items.ElementAtOrDefault(p.SelectedIndex) ?? p.SelectedItem?.ToString() : "")}\" ({p.Title})>",
            DatePicker d => $"<date {d.Date:yyyy-MM-dd}>",
            TimePicker t => $"<time {t.Time:hh\\:mm}>",
            ListView lv => $"<list {Items(lv.ItemsSource).Count} items>",
            ItemsView iv => $"<list {Items(iv.ItemsSource).Count} items>",
            _ => null
        };

        static List<object> Items(IEnumerable source) => source?.Cast<object>().ToList() ?? new List<object>();

        IEnumerable<(Element, int)> Children(Element element, int depth)
        {
            switch (element)
            {
                case ListView lv:
                    var cells = lv.TemplatedItems;
                    var shown = _rows.TryGetValue(lv, out var rows) ? rows : new HashSet<object>();
                    _rows[lv] = new HashSet<object>();
                    if (lv.IsGroupingEnabled)
                    {
                        for (int g = 0; g < cells.Count; g++)
                        {
                            var group = ((ITemplatedItemsList<Cell>)cells).GetGroup(g);
                            if (group.HeaderContent is ViewCell header)
                                yield return (header.View, depth);
                            for (int i = 0; i < group.Count; i++)
                                if (group[i] is ViewCell cell)
                                    yield return (Appear(lv, cell, shown).View, depth + 1);
                        }
                    }
                    else
                        for (int i = 0; i < cells.Count; i++)
                            if (cells[i] is ViewCell cell)
                                yield return (Appear(lv, cell, shown).View, depth);
                            else if (cells[i] is TextCell text)
                                yield return (new Label { Text = text.Text }, depth);
                    yield break;
                case ItemsView iv:
                    foreach (var item in Items(iv.ItemsSource))
                        if (ItemView(iv, item) is View view)
                            yield return (view, depth);
                    yield break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                yield return (child, depth);
        }

        // The screen shows every row of a list, so a row that was not on the screen at the list's last drawing
        // appears, as when it scrolls into view (ItemAppearing, which lists use to load their next page), once the
        // screen is drawn; a row that stays on the screen does not appear again, whatever cell the list builds for it.
        T Appear<T>(ListView list, T cell, HashSet<object> shown) where T : Cell
        {
            if (_rows[list].Add(cell.BindingContext) && !shown.Contains(cell.BindingContext))
                Ui.Post(_ => list.SendCellAppearing(cell), null);
            return cell;
        }

        View ItemView(ItemsView owner, object item)
        {
            if (_itemViews.TryGetValue((owner, item), out var view))
                return view;
            var template = owner.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, owner) : owner.ItemTemplate;
            view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            view.Parent = owner;
            return _itemViews[(owner, item)] = view;
        }

        Element Find(string key, Func<Element, bool> kind = null)
        {
            Screen();
            kind ??= _ => true;
            return _shown.Select(s => s.element).Where(kind).FirstOrDefault(e => Name(e) == key)
                ?? _shown.Select(s => s.element).Where(kind).FirstOrDefault(e => Key(e) == key)
                ?? _shown.Select(s => s.element).Where(kind).FirstOrDefault(e => (e as Entry)?.Placeholder == key || (e as Editor)?.Placeholder == key)
                ?? _shown.Select(s => s.element).Where(kind).FirstOrDefault(e => Key(e)?.Contains(key) == true)
                ?? throw new ArgumentException($"nothing on the screen is named or shows \"{key}\"\n{Screen()}");
        }

        static string Key(Element e) => e switch
        {
            Label l => Text(l),
            Button b => b.Text,
            Entry en => string.IsNullOrEmpty(en.Text) ? en.Placeholder : en.Text,
            Editor ed => ed.Placeholder,
            SearchBar s => s.Placeholder,
            CheckBox c => Describe(c),
            DatePicker d => d.Date.ToString(d.Format),
            _ => null
        };

        public void Tap(string key)
        {
            Ui.Invoke(() =>
            {
                // An open alert takes any key: only its Accept text answers true. Anything else
                // closes it as cancel, even a key that names nothing on it, whereas a phone closes
                // an alert only by a tap on one of its buttons.
                var alert = HeadlessPlatform.Alerts.LastOrDefault();
                if (alert != null)
                {
                    HeadlessPlatform.Alerts.Remove(alert);
                    alert.SetResult(key == alert.Accept);
                    return;
                }
                var element = Find(key);
                for (var e = element; e != null && !(e is Page); e = e.Parent)
                {
                    // A disabled view takes no touch, as on a phone.
                    if (e is VisualElement { IsEnabled: false })
                        throw new ArgumentException($"\"{key}\" is disabled");
                    switch (e)
                    {
                        case Button button: button.SendClicked(); return;
                        case CheckBox check: check.IsChecked = !check.IsChecked; return;
                        case Switch sw: sw.IsToggled = !sw.IsToggled; return;
                    }
                    if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                    {
                        tap.SendTapped(view);
                        return;
                    }
                    if (e.Parent is ViewCell cell && cell.Parent is ListView list)
                    {
                        SelectRow(list, cell);
                        return;
                    }
                    if (e.Parent is ItemsView items && items is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
                    {
                        selectable.SelectedItem = e.BindingContext;
                        return;
                    }
                }
                throw new ArgumentException($"\"{key}\" cannot be tapped");
            });
            WaitIdle();
        }

        static void SelectRow(ListView list, Cell cell)
        {
            var cells = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < cells.Count; g++)
                {
                    var group = ((ITemplatedItemsList<Cell>)cells).GetGroup(g);
                    for (int i = 0; i < group.Count; i++)
                        if (group[i] == cell)
                        {
                            list.NotifyRowTapped(g, i, cell);
                            return;
                        }
                }
            }
            list.NotifyRowTapped(cells.IndexOf(cell), cell);
        }

        /// <summary>
        /// The whole text goes in as one change followed by Completed. A phone's keyboard changes
        /// the text once per key.
        /// </summary>
        public void Type(string key, string text)
        {
            Ui.Invoke(() =>
            {
                switch (Find(key, e => e is InputView || e is SearchBar || e is Picker || e is DatePicker || e is TimePicker))
                {
                    case Entry entry: entry.Text = text; entry.SendCompleted(); break;
                    case Editor editor: editor.Text = text; editor.SendCompleted(); break;
                    case SearchBar search: search.Text = text; search.OnSearchButtonPressed(); break;
                    case Picker picker: picker.SelectedIndex = picker.Items.IndexOf(text); break;
                    case DatePicker date: date.Date = DateTime.Parse(text); break;
                    case TimePicker time: time.Time = TimeSpan.Parse(text); break;
                }
            });
            WaitIdle();
        }

        public void Item(string key, int index)
        {
            Ui.Invoke(() =>
            {
                switch (Find(key, e => e is ListView || e is ItemsView || e is Picker))
                {
                    case ListView list:
                        var row = Items(list.ItemsSource).Count > index ? list.TemplatedItems[index] : throw new ArgumentException($"{key} has no row {index}");
                        list.NotifyRowTapped(index, row);
                        break;
                    case SelectableItemsView selectable when selectable.SelectionMode != SelectionMode.None:
                        selectable.SelectedItem = Items(selectable.ItemsSource)[index];
                        break;
                    case ItemsView items:
                        var view = ItemView(items, Items(items.ItemsSource)[index]);
                        view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
                        break;
                    case Picker picker:
                        picker.SelectedIndex = index;
                        break;
                }
            });
            WaitIdle();
        }

        public void Back()
        {
            Ui.Invoke(() => Activity.OnBackPressed());
            WaitIdle();
        }

        // The app's process ends: its popups and alerts go with it.
        public void Quit()
        {
            Ui.Invoke(() =>
            {
                    Activity.Application.SendSleep();
                    HeadlessPlatform.Alerts.Clear();
            });
            // Each popup closes on the UI thread's next turn, before the stack is read again.
            while (Ui.Invoke(() => PopupNavigation.Instance.PopupStack.Count) > 0)
                Ui.Invoke(() => PopupNavigation.Instance.PopAsync(false));
            Ui.Stop();
        }
    }
}
