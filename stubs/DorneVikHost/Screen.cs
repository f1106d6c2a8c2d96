// Stand-in for the Android host's rendering: shows the current page (or popup) as text, its elements
// numbered, the items of lists through their item templates, so that commands can name them.
using System.Collections;
using System.Reflection;
using System.Text;
using DorneVik.CustomControls;

namespace DorneVikHost;

public class Screen
{
    /// <summary>An element shown with a number: a control, or a list item to select.</summary>
    public record Shown(Element Element, ItemsView List = null, object Item = null);

    readonly Dictionary<ItemsView, Dictionary<object, View>> itemViews = new();
    readonly StringBuilder text = new();
    public Dictionary<int, Shown> Numbered { get; } = new();

    public string Render(Shell shell)
    {
        text.Clear();
        Numbered.Clear();
        var modal = shell.Navigation.ModalStack.LastOrDefault();
        var page = modal ?? shell.CurrentPage;
        text.AppendLine($"route: {shell.CurrentState?.Location}");
        text.AppendLine($"page: {page?.GetType().Name}{(modal != null ? " (popup)" : "")}{(string.IsNullOrEmpty(page?.Title) ? "" : $" \"{page.Title}\"")}");
        if (page == null) return text.ToString();
        titleView = modal == null ? Shell.GetTitleView(page) : null;
        if (titleView != null)
        {
            text.AppendLine("-- title bar --");
            Walk(titleView, "", true);
            text.AppendLine("-- page --");
        }
        Walk(page, "");
        if (modal == null && shell.CurrentItem is TabBar tabBar && tabBar.Items.Count > 1)
        {
            text.AppendLine("-- tabs --");
            foreach (var tab in tabBar.Items)
                Add(new Shown(tab), "", $"tab \"{tab.Title}\"{(tab == tabBar.CurrentItem ? " (current)" : "")}");
        }
        return text.ToString();
    }

    int Add(Shown shown, string indent, string description)
    {
        var number = Numbered.Count + 1;
        Numbered[number] = shown;
        text.AppendLine($"{indent}[{number}] {description}");
        return number;
    }

    void Line(string indent, string description) => text.AppendLine($"{indent}    {description}");

    public static bool Tappable(Element element) => element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

    static string Disabled(VisualElement element) => element.IsEnabled ? "" : " (disabled)";

    /// <summary>The label's text on one line; a long text (the terms) is cut short.</summary>
    public static string LabelText(Label label)
    {
        var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
        if (text == null) return null;
        // HTML tags are replaced by spaces and not rendered, unlike a MAUI Label with
        // TextType.Html, which shows the formatted text.
        if (label.TextType == TextType.Html) text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]+>", " ");
        text = string.Join(' ', text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        // A text longer than 160 characters is cut to 160 and ends with "...", where the MAUI
        // Label would show all of it.
        return text.Length > 160 ? text[..160] + "..." : text;
    }

    View titleView;

    void Walk(Element element, string indent, bool title = false)
    {
        if (element is VisualElement visual && !visual.IsVisible || element == titleView && !title) return;
        switch (element)
        {
            case CustomDropDownButton dropDown:
                var choice = ((IVisualTreeElement)dropDown).GetVisualTreeDescendants().OfType<Label>().FirstOrDefault();
                Add(new Shown(dropDown), indent, $"dropdown \"{dropDown.DisplayTitle}\": {choice?.Text}");
                return;
            case Label label:
                var labelText = LabelText(label);
                if (string.IsNullOrWhiteSpace(labelText)) return;
                if (Tappable(label)) Add(new Shown(label), indent, $"tappable label \"{labelText}\"");
                else Line(indent, $"\"{labelText}\"");
                return;
            case Entry entry:
                Add(new Shown(entry), indent, $"entry \"{entry.Placeholder}\" = \"{entry.Text}\"{Disabled(entry)}");
                return;
            case Editor editor:
                Add(new Shown(editor), indent, $"editor \"{editor.Placeholder}\" = \"{editor.Text}\"{Disabled(editor)}");
                return;
            case SearchBar search:
                Add(new Shown(search), indent, $"search \"{search.Placeholder}\" = \"{search.Text}\"");
                return;
            case Button button:
                Add(new Shown(button), indent, $"button \"{button.Text}\"{Disabled(button)}");
                return;
            case ImageButton imageButton:
                Add(new Shown(imageButton), indent, $"image button {SourceName(imageButton.Source)}{Disabled(imageButton)}");
                return;
            case CheckBox checkBox:
                Add(new Shown(checkBox), indent, $"check box [{(checkBox.IsChecked ? "x" : " ")}]");
                return;
            case RadioButton radio:
                Add(new Shown(radio), indent, $"radio ({(radio.IsChecked ? "*" : " ")}) {radio.Content}");
                return;
            case DatePicker datePicker:
                Add(new Shown(datePicker), indent, $"date {datePicker.Date:yyyy-MM-dd}");
                return;
            case ActivityIndicator indicator:
                if (indicator.IsRunning) Line(indent, "(loading...)");
                return;
            case WebView webView:
                Line(indent, $"web page {(webView.Source as UrlWebViewSource)?.Url}");
                return;
            case ItemsView list:
                WalkList(list, indent);
                return;
            case Image image:
                if (Tappable(image)) Add(new Shown(image), indent, $"tappable image {SourceName(image.Source)}");
                return;
        }
        if (Tappable(element))
        {
            Add(new Shown(element), indent, $"tappable: {FirstText(element)}".TrimEnd());
            indent += "    ";
        }
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            Walk(child, indent);
    }

    /// <summary>The first text a tappable part shows, to name it by.</summary>
    static string FirstText(Element element)
    {
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
        {
            if (child is VisualElement { IsVisible: false }) continue;
            var text = child is Label label ? LabelText(label) : FirstText(child);
            if (!string.IsNullOrWhiteSpace(text)) return text;
        }
        return null;
    }

    static string SourceName(ImageSource source) => source switch
    {
        FileImageSource file => file.File,
        StreamImageSource => "(photo)",
        _ => "(empty)"
    };

    void WalkList(ItemsView list, string indent)
    {
        var items = list.ItemsSource?.Cast<object>().ToList() ?? new();
        Add(new Shown(list), indent, $"list ({items.Count} items)");
        // Only a string EmptyView is shown; a view or other object set as EmptyView, which MAUI
        // would display, gives no line here.
        if (items.Count == 0 && list.EmptyView is string empty) Line(indent, empty);
        var views = itemViews.TryGetValue(list, out var known) ? known : itemViews[list] = new(ReferenceEqualityComparer.Instance);
        var selectable = list is SelectableItemsView selectableList && selectableList.SelectionMode != SelectionMode.None;
        foreach (var item in items)
        {
            var view = ItemView(list, item, views);
            var hasTaps = view != null && ((IVisualTreeElement)view).GetVisualTreeDescendants().OfType<Element>().Any(Tappable);
            var itemIndent = indent + "    ";
            if (view == null)
            {
                Add(new Shown(list, list, item), itemIndent, $"item \"{item}\"");
                continue;
            }
            var current = list is CarouselView carousel && carousel.CurrentItem == item ? " (current)" : "";
            if (selectable && !hasTaps) Add(new Shown(list, list, item), itemIndent, $"item{current}:");
            else text.AppendLine($"{itemIndent}- item{current}:");
            Walk(view, itemIndent + "    ");
        }
        foreach (var gone in views.Keys.Except(items, ReferenceEqualityComparer.Instance).ToList()) views.Remove(gone);
    }

    static View ItemView(ItemsView list, object item, Dictionary<object, View> views)
    {
        if (views.TryGetValue(item, out var view)) return view;
        var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
        if (template == null) return null;
        view = template.CreateContent() as View;
        if (view == null) return null;
        view.BindingContext = item;
        view.Parent = list;
        return views[item] = view;
    }

    /// <summary>The words a list item shows, for `pick`: its string properties.</summary>
    public static IEnumerable<string> Words(object item) =>
        item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0)
            .Select(p => p.GetValue(item) as string).Where(s => s != null).Append(item.ToString());
}
