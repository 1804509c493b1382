// Stand-in for the phone's display: prints what the current page shows, in order, as text lines, and
// remembers which element shows which text so that a typed touch can find it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace Phone
{
    public class Screen
    {
        readonly List<KeyValuePair<string, Element>> shown = new List<KeyValuePair<string, Element>>();
        readonly StringBuilder output = new StringBuilder();

        public IReadOnlyList<KeyValuePair<string, Element>> Shown => shown;

        /// <summary>The page as text; also fills <see cref="Shown"/>.</summary>
        public string Render(Page page)
        {
            shown.Clear();
            output.Clear();
            var titleView = Shell.GetTitleView(page);
            var title = titleView != null ? string.Join(" ", PhoneHost.Descendants(titleView).OfType<Label>().Select(TextOf)) : page.Title;
            var toolbar = page.ToolbarItems.Select(t => t.Text);
            output.AppendLine("==== " + string.Join(" ", new[] { title }.Concat(toolbar).Where(t => !string.IsNullOrEmpty(t))) + " ====");
            Walk(page, 0);
            return output.ToString();
        }

        // An icon font's glyph (private use area) shows as its code, so that it can be tapped.
        static string TextOf(Label label)
        {
            return Glyphs(label.FormattedText != null ? label.FormattedText.ToString() : label.Text);
        }

        static string Glyphs(string text) =>
            text == null ? null : string.Concat(text.Select(c => c >= '\uE000' && c <= '\uF8FF' ? string.Format("<icon {0:x}>", (int)c) : c.ToString()));

        static string LeafText(Element element)
        {
            if (element is Label label)
                return TextOf(label);
            if (element is Button button)
                return "[" + button.Text + "]";
            if (element is Image image && image.Source is FontImageSource icon)
                return Glyphs(icon.Glyph) + " " + icon.Color.ToHex();
            return null;
        }

        void Line(int depth, string text, Element element)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;
            output.Append(' ', depth * 2).AppendLine(text);
            shown.Add(new KeyValuePair<string, Element>(text, element));
        }

        void Walk(Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var leaf = LeafText(element);
            if (leaf != null)
            {
                Line(depth, leaf, element);
                return;
            }
            switch (element)
            {
                case WebView web:
                    if (web.Source is UrlWebViewSource url)
                        Line(depth, "(web) " + url.Url, web);
                    return;
                case Image _:
                    return;
                case CarouselView carousel:
                    var cards = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    if (carousel.CurrentItem != null)
                    {
                        Line(depth, string.Format("< card {0}/{1} >", cards.IndexOf(carousel.CurrentItem) + 1, cards.Count), carousel);
                        Walk(PhoneHost.Realize(carousel.ItemTemplate, carousel.CurrentItem), depth + 1);
                    }
                    return;
                case ItemsView items:
                    WalkItems(items.ItemsSource, items.ItemTemplate, depth);
                    return;
                case ListView list:
                    WalkItems(list.ItemsSource, list.ItemTemplate, depth);
                    return;
                case Grid grid:
                    // A row of plain texts reads as one line, as it stands side by side on the screen.
                    foreach (var row in grid.Children.GroupBy(Grid.GetRow).OrderBy(g => g.Key))
                    {
                        var visible = row.Where(v => v.IsVisible).OrderBy(Grid.GetColumn).ToList();
                        if (visible.Count > 1 && visible.All(v => LeafText(v) != null))
                        {
                            var texts = visible.Select(LeafText).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
                            output.Append(' ', depth * 2).AppendLine(string.Join("  ", texts));
                            foreach (var v in visible)
                                shown.Add(new KeyValuePair<string, Element>(LeafText(v), v));
                        }
                        else
                            foreach (var v in visible)
                                Walk(v, depth);
                    }
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, element is Page ? depth : depth + 1);
        }

        void WalkItems(IEnumerable source, DataTemplate template, int depth)
        {
            if (source == null || template == null)
                return;
            foreach (var item in source)
                Walk(PhoneHost.Realize(template, item), depth);
        }

        /// <summary>
        /// The first shown element whose text is <paramref name="text"/> (else the first that
        /// contains it), or its nearest ancestor, that takes a tap.
        /// </summary>
        public Element FindTappable(string text)
        {
            var matches = shown.Where(s => s.Key == text || s.Key == "[" + text + "]")
                .Concat(shown.Where(s => s.Key.Contains(text)));
            foreach (var match in matches)
                for (var element = match.Value; element != null; element = element.Parent)
                    if (element is Button || (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                        return element;
            return null;
        }
    }
}
