// Stand-in for the phone's screen: the visible page, popups and dialogs as text, with numbered items to touch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Host
{
    public sealed partial class Phone
    {
        sealed class Item
        {
            public string Text;
            public bool Enabled;
            public Action Tap;
            public Action<string> Type;
            public Action Toggle;
            public Action<int> Pick;
        }

        readonly ConditionalWeakTable<object, View> _itemViews = new ConditionalWeakTable<object, View>();
        List<Item> _items = new List<Item>();
        List<Item> _rows;
        StringBuilder _screen;
        List<Item> _newItems;
        List<Item> _newRows;
        bool _active;
        NavigationPage _arrow;

        static readonly BindablePropertyKey IsFocusedKey = (BindablePropertyKey)typeof(VisualElement)
            .GetField("IsFocusedPropertyKey", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);

        /// <summary>What a platform renderer reports when a view gets or loses the focus (raises Focused/Unfocused).</summary>
        static void SetFocused(VisualElement element, bool focused) =>
            ((IElementController)element).SetValueFromRenderer(IsFocusedKey, focused);

        string Render()
        {
            try
            {
                return Draw();
            }
            catch (Exception e)
            {
                return $"(the screen cannot be drawn: {e.GetType().Name}: {e.Message})";
            }
        }

        string Draw()
        {
            _screen = new StringBuilder();
            _newItems = new List<Item>();
            _newRows = null;
            var popups = PopupNavigation.Instance.PopupStack;
            var page = VisiblePage(out var menu);
            _active = popups.Count == 0;
            _screen.AppendLine($"=== {Title(page)} ===");
            if (_arrow != null && _active)
            {
                _screen.AppendLine("<- back arrow (arrow)");
            }
            if (menu != null)
            {
                Add(0, "menu button", menu, () => SetPresented(menu));
            }
            if (page != null)
            {
                WalkPage(page);
            }
            for (var i = 0; i < popups.Count; i++)
            {
                _active = i == popups.Count - 1;
                _screen.AppendLine($"--- popup {Title(popups[i])} ---");
                WalkPage(popups[i]);
            }
            _dialogs.Describe(_screen);
            _items = _newItems;
            _rows = _newRows;
            return _screen.ToString().TrimEnd();
        }

        Page VisiblePage(out FlyoutPage menu)
        {
            menu = null;
            _arrow = null;
            var page = App?.MainPage;
            if (page == null)
            {
                return null;
            }
            var modals = page.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                page = modals[modals.Count - 1];
            }
            while (true)
            {
                Enable(page);
                switch (page)
                {
                    case FlyoutPage flyout:
                        menu = flyout.IsPresented || !AtRoot(flyout.Detail) ? null : flyout;
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                        break;
                    case NavigationPage navigation:
                        page = navigation.CurrentPage;
                        _arrow = navigation.Navigation.NavigationStack.Count > 1 && page != null && NavigationPage.GetHasNavigationBar(page) && NavigationPage.GetHasBackButton(page) ? navigation : null;
                        break;
                    case TabbedPage tabbed:
                        page = tabbed.CurrentPage;
                        break;
                    default:
                        return page;
                }
                if (page == null)
                {
                    return null;
                }
            }
        }

        static bool AtRoot(Page detail) => !(detail is NavigationPage navigation) || navigation.Navigation.NavigationStack.Count <= 1;

        static void SetPresented(FlyoutPage flyout) => flyout.IsPresented = true;

        static string Title(Page page)
        {
            if (page == null)
            {
                return "(no page)";
            }
            var name = page.GetType().Name;
            return string.IsNullOrWhiteSpace(page.Title) ? name : $"{Clean(page.Title)} [{name}]";
        }

        void WalkPage(Page page)
        {
            if (NavigationPage.GetTitleView(page) is View titleView)
            {
                Walk(titleView, 0, false);
            }
            Walk(page, 0, false);
            foreach (var toolbarItem in page.ToolbarItems)
            {
                var text = !string.IsNullOrEmpty(toolbarItem.Text) ? toolbarItem.Text : SourceOf(toolbarItem.IconImageSource);
                Add(0, "toolbar: " + text, null, () => ((IMenuItemController)toolbarItem).Activate()).Enabled = toolbarItem.IsEnabled;
            }
        }

        void Walk(Element element, int depth, bool folded)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                {
                    return;
                }
                Enable(visual);
            }
            switch (element)
            {
                case Label label:
                    if (HasTap(label))
                    {
                        Add(depth, "label: " + TextOf(label), label, () => Tap(label));
                    }
                    else if (!folded && TextOf(label).Length > 0)
                    {
                        Add(depth, "label: " + TextOf(label), label);
                    }
                    return;
                case Button button:
                    Add(depth, "button: " + (string.IsNullOrEmpty(button.Text) && button.ImageSource != null ? "image " + SourceOf(button.ImageSource) : Clean(button.Text)), button, () => ((IButtonController)button).SendClicked());
                    return;
                case ImageButton imageButton:
                    Add(depth, "image button: " + SourceOf(imageButton.Source), imageButton, () => ((IButtonController)imageButton).SendClicked());
                    return;
                case Entry entry:
                    // The whole text is set at once and Completed is raised at once, where a phone
                    // keyboard changes Text on each keystroke and raises Completed only when the
                    // user presses the return key.
                    Add(depth, $"entry ({Clean(entry.Placeholder)}): {entry.Text}{(entry.IsPassword ? " (password)" : "")}", entry, type: text =>
                    {
                        entry.Text = text;
                        ((IEntryController)entry).SendCompleted();
                    });
                    return;
                case Editor editor:
                    Add(depth, $"editor ({Clean(editor.Placeholder)}): {editor.Text}", editor, type: text =>
                    {
                        editor.Text = text;
                        ((IEditorController)editor).SendCompleted();
                    });
                    return;
                case TimePicker timePicker:
                    Add(depth, "time picker: " + timePicker.Time.ToString(@"hh\:mm"), timePicker, type: text =>
                    {
                        // As a phone's picker dialog: focus, the chosen time, unfocus.
                        if (!TimeSpan.TryParse(text, out var time))
                        {
                            Print("not a time (HH:mm): " + text);
                            return;
                        }
                        SetFocused(timePicker, true);
                        timePicker.Time = time;
                        SetFocused(timePicker, false);
                    });
                    return;
                case Switch toggle:
                    Action flip = () => toggle.IsToggled = !toggle.IsToggled;
                    Add(depth, "switch: " + OnOff(toggle.IsToggled), toggle, flip, toggle: flip);
                    return;
                case CheckBox check:
                    Action tick = () => check.IsChecked = !check.IsChecked;
                    Add(depth, "checkbox: " + OnOff(check.IsChecked), check, tick, toggle: tick);
                    return;
                case Picker picker:
                    var choices = string.Join(", ", picker.Items.Select((text, i) => $"{i}: {text}"));
                    var chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-";
                    // Choosing an item only sets SelectedIndex. A phone picker dialog would also
                    // focus and unfocus the Picker, as the time picker path above imitates.
                    Add(depth, $"picker ({Clean(picker.Title)}): {chosen}  [{choices}]", picker, pick: i =>
                    {
                        if (i >= 0 && i < picker.Items.Count)
                        {
                            picker.SelectedIndex = i;
                        }
                        else
                        {
                            Print($"the picker has no choice {i}");
                        }
                    });
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Line(depth, "(busy)");
                    }
                    return;
                case Image image:
                    if (HasTap(image))
                    {
                        Add(depth, "image: " + SourceOf(image.Source), image, () => Tap(image));
                    }
                    return;
                case ListView list:
                    Rows(list, depth);
                    return;
                case CollectionView collection:
                    Rows(collection, depth);
                    return;
                case View view when HasTap(view):
                    Add(depth, "tap: " + Summary(view), view, () => Tap(view));
                    Children(view, depth + 1, true);
                    return;
            }
            Children(element, depth, folded);
        }

        void Children(Element element, int depth, bool folded)
        {
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child, depth, folded);
            }
        }

        void Rows(ListView list, int depth)
        {
            var rows = new List<Item>();
            if (list.Header is View header)
            {
                Walk(header, depth, false);
            }
            // Every cell is listed and walked, where a phone ListView creates and recycles views
            // only for the rows on screen.
            var cells = (ITemplatedItemsList<Cell>)list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < cells.Count; g++)
                {
                    var group = cells.GetGroup(g);
                    Line(depth, "group: " + CellText(group.HeaderContent));
                    if (group.HeaderContent is ViewCell headerCell && headerCell.View != null)
                    {
                        Walk(headerCell.View, depth + 1, true);
                    }
                    for (var i = 0; i < group.Count; i++)
                    {
                        var (groupIndex, index, cell) = (g, i, group[i]);
                        Row(rows, depth, list, cell, () => list.NotifyRowTapped(groupIndex, index, cell));
                    }
                }
            }
            else
            {
                for (var i = 0; i < cells.Count; i++)
                {
                    var (index, cell) = (i, cells[i]);
                    Row(rows, depth, list, cell, () => list.NotifyRowTapped(index, cell));
                }
            }
            if (list.Footer is View footer)
            {
                Walk(footer, depth, false);
            }
            if (_active)
            {
                _newRows = rows;
            }
        }

        void Row(List<Item> rows, int depth, ListView list, Cell cell, Action tap)
        {
            Action<string> type = null;
            Action toggle = null;
            if (cell is EntryCell entryCell)
            {
                type = text =>
                {
                    entryCell.Text = text;
                    entryCell.SendCompleted();
                };
            }
            else if (cell is SwitchCell switchCell)
            {
                toggle = () => switchCell.On = !switchCell.On;
            }
            var item = Add(depth, $"row {rows.Count + 1}: {CellText(cell)}", list, tap, type, toggle);
            item.Enabled &= cell.IsEnabled;
            rows.Add(item);
            if (cell is ViewCell viewCell && viewCell.View != null)
            {
                Walk(viewCell.View, depth + 1, true);
            }
        }

        void Rows(CollectionView collection, int depth)
        {
            var rows = new List<Item>();
            foreach (var data in collection.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                var view = ItemView(collection, data);
                Enable(view);
                Action tap = HasTap(view) ? () => Tap(view)
                    : collection.SelectionMode != SelectionMode.None ? () => collection.SelectedItem = data
                    : (Action)null;
                rows.Add(Add(depth, $"row {rows.Count + 1}: {Summary(view)}", collection, tap));
                if (HasTap(view))
                {
                    Children(view, depth + 1, true);
                }
                else
                {
                    Walk(view, depth + 1, true);
                }
            }
            if (_active)
            {
                _newRows = rows;
            }
        }

        /// <summary>
        /// Views are built for all items, not only the ones on screen, and kept per data object so
        /// that the same view returns on each draw. Null and value-type items get a new view every
        /// time. A phone CollectionView builds views lazily and recycles them as the user scrolls.
        /// </summary>
        View ItemView(CollectionView collection, object data)
        {
            if (data != null && !data.GetType().IsValueType && _itemViews.TryGetValue(data, out var cached))
            {
                return cached;
            }
            var template = collection.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(data, collection) : collection.ItemTemplate;
            var view = template?.CreateContent() as View ?? new Label { Text = data?.ToString() };
            view.BindingContext = data;
            view.Parent = collection;
            if (data != null && !data.GetType().IsValueType)
            {
                _itemViews.AddOrUpdate(data, view);
            }
            return view;
        }

        Item Add(int depth, string text, Element target, Action tap = null, Action<string> type = null, Action toggle = null, Action<int> pick = null)
        {
            var item = new Item { Text = text, Enabled = IsEnabled(target), Tap = tap, Type = type, Toggle = toggle, Pick = pick };
            // A touch counts as covered only when a later grid sibling fills and spans the whole
            // cell. On a phone, a touch goes to the topmost view under the finger, whatever layout
            // it is in.
            var cover = tap != null || type != null || toggle != null || pick != null ? CoverOf(target) : null;
            if (cover != null)
            {
                // A touch reaches what lies over the item.
                item = new Item { Text = text + " (covered)", Enabled = true, Tap = HasTap(cover) ? () => Tap(cover) : (Action)(() => { }) };
            }
            var number = "-";
            if (_active)
            {
                _newItems.Add(item);
                number = _newItems.Count.ToString();
            }
            _screen.AppendLine($"{new string(' ', depth * 2)}[{number}] {item.Text}{(item.Enabled ? "" : " (disabled)")}{Faded(target)}");
            return item;
        }

        /// <summary>A later, visible, input-taking sibling in a grid that fills the cells of the element or of one of its parents.</summary>
        static View CoverOf(Element element)
        {
            for (var view = element as View; view?.Parent is View parent; view = parent)
            {
                if (parent is Grid grid)
                {
                    var cover = grid.Children.Skip(grid.Children.IndexOf(view) + 1).FirstOrDefault(sibling => sibling.IsVisible && !sibling.InputTransparent
                        && sibling.HorizontalOptions.Alignment == LayoutAlignment.Fill && sibling.VerticalOptions.Alignment == LayoutAlignment.Fill
                        && Grid.GetRow(sibling) <= Grid.GetRow(view) && Grid.GetRow(sibling) + Grid.GetRowSpan(sibling) >= Grid.GetRow(view) + Grid.GetRowSpan(view)
                        && Grid.GetColumn(sibling) <= Grid.GetColumn(view) && Grid.GetColumn(sibling) + Grid.GetColumnSpan(sibling) >= Grid.GetColumn(view) + Grid.GetColumnSpan(view));
                    if (cover != null)
                    {
                        return cover;
                    }
                }
            }
            return null;
        }

        /// <summary>How a see-through item looks: " (faded)" when partly, " (invisible)" when fully transparent.</summary>
        static string Faded(Element element)
        {
            var opacity = 1.0;
            for (var e = element; e != null; e = e.Parent)
            {
                opacity *= (e as VisualElement)?.Opacity ?? 1;
            }
            return opacity >= 1 ? "" : opacity <= 0 ? " (invisible)" : " (faded)";
        }

        void Line(int depth, string text) => _screen.AppendLine($"{new string(' ', depth * 2)}    {text}");

        static bool IsEnabled(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement visual && !visual.IsEnabled)
                {
                    return false;
                }
            }
            return true;
        }

        static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static void Tap(View view)
        {
            // The first recognizer that needs one tap fires, or else the first one of any count. A
            // phone would fire a recognizer only after its NumberOfTapsRequired taps.
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            (taps.FirstOrDefault(t => t.NumberOfTapsRequired <= 1) ?? taps[0]).SendTapped(view);
        }

        static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell text:
                    return Clean(text.Text) + (string.IsNullOrEmpty(text.Detail) ? "" : " | " + Clean(text.Detail));
                case SwitchCell toggle:
                    return $"{Clean(toggle.Text)}: {OnOff(toggle.On)}";
                case EntryCell entry:
                    return $"{Clean(entry.Label)}: {entry.Text}";
                case ViewCell view when view.View != null:
                    return Summary(view.View);
                default:
                    return "";
            }
        }

        static string Summary(Element element)
        {
            var texts = new List<string>();
            var images = new List<string>();
            Collect(element, texts, images);
            return texts.Count > 0 ? string.Join(" | ", texts) : images.Count > 0 ? "image " + string.Join(", ", images) : "";
        }

        static void Collect(Element element, List<string> texts, List<string> images)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            switch (element)
            {
                case Label label:
                    if (TextOf(label).Length > 0)
                    {
                        texts.Add(TextOf(label));
                    }
                    return;
                case Image image:
                    images.Add(SourceOf(image.Source));
                    return;
                case Button _:
                case InputView _:
                case ItemsView<Cell> _:
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Collect(child, texts, images);
            }
        }

        static string TextOf(Label label) =>
            Clean(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);

        static string SourceOf(ImageSource source)
        {
            switch (source)
            {
                case null:
                    return "(none)";
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    return font.Glyph;
                default:
                    return source.GetType().Name;
            }
        }

        static string OnOff(bool on) => on ? "on" : "off";

        static string Clean(string text) => text == null ? "" : Regex.Replace(text, @"\s+", " ").Trim();
    }
}
