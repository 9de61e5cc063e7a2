// Stand-in for the phone's screen and touch: shows the page in front as text lines (title, toolbar items, each
// visible view with its x:Name and text, list rows, then the dialogs waiting for an answer) and touches,
// types into and picks from the views found by x:Name or text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using StandIn;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Host
{
    public class Screen
    {
        // One line of the screen: an element with its name and text, and the row it is in for list cells.
        class Item
        {
            public Element Element;
            public string Indent, Name, Text;
        }

        class Row
        {
            public ListView List;
            public int Group, Index;
        }

        readonly Dictionary<Cell, Row> rows = new Dictionary<Cell, Row>();
        readonly ConditionalWeakTable<Cell, object> appeared = new ConditionalWeakTable<Cell, object>();
        static readonly Dictionary<Type, FieldInfo[]> fieldsOf = new Dictionary<Type, FieldInfo[]>();

        public void Show()
        {
            Page page = ShownPageOrThrow();
            Phone.Print("== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title));
            foreach (Item item in Items(page))
                Phone.Print(item.Indent + item.Element.GetType().Name + (item.Name != null ? " #" + item.Name : "")
                    + (item.Text != null ? ": " + item.Text : ""));
            foreach (Dialog dialog in Dialogs.Pending)
                Phone.Print("!! " + dialog.Title + " | " + dialog.Message + " | " + string.Join(" ", dialog.Buttons.Select(b => "[" + b + "]")));
            Phone.Print("== end");
        }

        // A touch: on a button, switch, toolbar item, a view with a tap gesture or a list row, going from the
        // element found outwards as a touch would reach the view that takes it; of the elements found, the first
        // that a touch reaches such a view from.
        public void Tap(string target)
        {
            foreach (Element found in FindAll(target))
            for (Element element = found; element != null && !(element is Page); element = element.Parent)
            {
                if (element is VisualElement visual && !visual.IsEnabled) throw new InvalidOperationException(target + " is disabled");
                var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                switch (element)
                {
                    case Button button: button.SendClicked(); return;
                    case ImageButton imageButton: imageButton.SendClicked(); return;
                    case Switch toggle: toggle.IsToggled = !toggle.IsToggled; return;
                    case ToolbarItem toolbarItem: ((IMenuItemController)toolbarItem).Activate(); return;
                    case View view when taps.Count > 0: taps.ForEach(tap => tap.SendTapped(view)); return;
                    case Cell cell when rows.TryGetValue(cell, out Row row):
                        if (row.List.IsGroupingEnabled) row.List.NotifyRowTapped(row.Group, row.Index, cell);
                        else row.List.NotifyRowTapped(row.Index, cell);
                        return;
                }
            }
            throw new InvalidOperationException(target + " does not take a touch");
        }

        // A drag: holds the view that takes a pan (found outwards as for a touch) and lets go at the screen point.
        public void Drag(string target, double x, double y)
        {
            for (Element element = Find(target); element != null && !(element is Page); element = element.Parent)
                if (element is View view && view.GestureRecognizers.OfType<PanGestureRecognizer>().FirstOrDefault() is IPanGestureController pan)
                {
                    for (VisualElement v = view; v != null; v = v.Parent as VisualElement) { x -= v.X; y -= v.Y; }
                    pan.SendPanStarted(view, 1);
                    pan.SendPan(view, x, y, 1);
                    pan.SendPanCompleted(view, 1);
                    return;
                }
            throw new InvalidOperationException(target + " does not take a drag");
        }

        // A long press: the app's LongPressedEffect runs the command of the element or of its nearest parent with one.
        public void Press(string target)
        {
            if (!LinphoneXamarin.components.userControllers.LongPressedEffect.Invoke(Find(target)))
                throw new InvalidOperationException(target + " takes no long press");
        }

        public void Type(string target, string text)
        {
            if (!(Find(target) is InputView input)) throw new InvalidOperationException(target + " is not a text field");
            input.Text = text;
        }

        public void Enter(string target)
        {
            switch (Find(target))
            {
                case Entry entry: entry.SendCompleted(); break;
                case Editor editor: editor.SendCompleted(); break;
                default: throw new InvalidOperationException(target + " is not a text field");
            }
        }

        // A pull down on a list that allows it, as the list's renderer reports it.
        public void Pull(string target)
        {
            if (!(Find(target) is ListView list) || !list.IsPullToRefreshEnabled) throw new InvalidOperationException(target + " does not refresh");
            ((IListViewController)list).SendRefreshing();
        }

        public void Pick(string target, string choice)
        {
            if (!(Find(target) is Picker picker)) throw new InvalidOperationException(target + " is not a picker");
            int index = picker.Items.IndexOf(choice);
            if (index < 0) throw new InvalidOperationException(target + " has no item " + choice);
            picker.SelectedIndex = index;
        }

        // The first element on screen whose x:Name or text (as show prints it) is the target.
        Element Find(string target) => FindAll(target)[0];

        List<Element> FindAll(string target)
        {
            var found = Items(ShownPageOrThrow()).Where(item => item.Name == target
                || item.Text?.Replace("\r", "").Replace("\n", "\\n") == target).Select(item => item.Element).ToList();
            return found.Count > 0 ? found : throw new InvalidOperationException("nothing on screen is " + target);
        }

        static Page ShownPageOrThrow() => StandIn.Screen.ShownPage ?? throw new InvalidOperationException("no page is shown");

        List<Item> Items(Page page)
        {
            var items = new List<Item>();
            rows.Clear();
            for (Element owner = page; owner != null; owner = owner.Parent)
                if (owner is Page ownerPage)
                    foreach (ToolbarItem toolbarItem in ownerPage.ToolbarItems)
                        items.Add(new Item { Element = toolbarItem, Indent = "", Name = NameOf(toolbarItem), Text = toolbarItem.Text });
            foreach (Element child in ((IElementController)page).LogicalChildren)
                Walk(child, "", items);
            return items;
        }

        // Layouts are shown only when they are named, take a touch or are the app's own views.
        void Walk(Element element, string indent, List<Item> items)
        {
            if (!(element is VisualElement visual) || !visual.IsVisible) return;
            var item = new Item { Element = element, Indent = indent, Name = NameOf(element), Text = TextOf(element) };
            bool ownType = element.GetType().Assembly != typeof(View).Assembly;
            if (!(element is Layout) || item.Name != null || ownType || ((View)element).GestureRecognizers.Count > 0)
                items.Add(item);
            if (element is ListView list)
                WalkRows(list, indent + "  ", items);
            else
                foreach (Element child in ((IElementController)element).LogicalChildren)
                    Walk(child, indent, items);
        }

        void WalkRows(ListView list, string indent, List<Item> items)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                for (int i = 0; i < templated.Count; i++)
                    WalkCell(templated[i], new Row { List = list, Index = i }, indent, items);
                return;
            }
            for (int g = 0; g < templated.Count; g++)
            {
                var group = templated.GetGroup(g);
                WalkCell(templated[g], null, indent, items);
                for (int i = 0; i < group.Count; i++)
                    WalkCell(group[i], new Row { List = list, Group = g, Index = i }, indent + "  ", items);
            }
        }

        // The screen draws a row the first time it is shown, which raises the cell's Appearing.
        void WalkCell(Cell cell, Row row, string indent, List<Item> items)
        {
            if (row != null) rows[cell] = row;
            if (!appeared.TryGetValue(cell, out _))
            {
                appeared.Add(cell, null);
                cell.SendAppearing();
            }
            items.Add(new Item { Element = cell, Indent = indent, Name = NameOf(cell), Text = TextOf(cell) });
            if (cell is ViewCell viewCell && viewCell.View != null)
                Walk(viewCell.View, indent + "  ", items);
        }

        // An x:Name is a field of the page, view or cell class the element's XAML belongs to (the nearest
        // enclosing one of the app's classes that holds it).
        static string NameOf(Element element)
        {
            for (Element owner = element.Parent; owner != null; owner = owner.Parent)
            {
                if (owner.GetType().Assembly == typeof(View).Assembly) continue;
                FieldInfo field = FieldsOf(owner.GetType()).FirstOrDefault(f => ReferenceEquals(f.GetValue(owner), element));
                if (field != null) return field.Name;
            }
            return null;
        }

        static FieldInfo[] FieldsOf(Type type)
        {
            if (fieldsOf.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t.Assembly != typeof(View).Assembly; t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => typeof(Element).IsAssignableFrom(f.FieldType) && !f.Name.StartsWith("<")));
            return fieldsOf[type] = list.ToArray();
        }

        static string TextOf(Element element)
        {
            switch (element)
            {
                case Label label: return label.Text;
                case Button button: return button.Text ?? SourceOf(button.ImageSource);
                case InputView input: return string.IsNullOrEmpty(input.Text) ? Hint(input.Placeholder) : input.Text;
                case Picker picker: return picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : Hint(picker.Title);
                case Switch toggle: return toggle.IsToggled ? "on" : "off";
                case ImageButton imageButton: return SourceOf(imageButton.Source);
                case Image image: return SourceOf(image.Source);
                case ActivityIndicator indicator: return indicator.IsRunning ? "running" : null;
                case ZXingScannerView scanner: return scanner.IsScanning ? "scanning" : null;
                default: return null;
            }
        }

        static string Hint(string placeholder) => string.IsNullOrEmpty(placeholder) ? null : "[" + placeholder + "]";

        static string SourceOf(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case null: return null;
                default: return "(image)";
            }
        }
    }
}
