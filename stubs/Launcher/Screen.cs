// Stands in for the phone's display and touch: reads what the visible Forms page (and any open Android dialog or
// Forms alert) shows, as lines of text, each with the touch that acts on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using AButton = Android.Widget.Button;
using AView = Android.Views.View;
using Switch = Xamarin.Forms.Switch;
using View = Xamarin.Forms.View;

namespace Launcher
{
    /// <summary>One thing on the screen: its kind, its text, the names a field goes by, and what a touch on it does.</summary>
    public class Item
    {
        public string Kind, Text;
        public string[] Names = new string[0];
        public Action Tap;
        public Element Element;

        public override string ToString() => Kind.PadRight(9) + Text + ((Element as VisualElement)?.IsEnabled == false ? "  (disabled)" : "");
    }

    public static class Screen
    {
        /// <summary>What the page shows, from top to bottom.</summary>
        public static List<Item> Read(Page page)
        {
            var items = new List<Item>();
            if (page != null)
                Walk(page, items);
            return items;
        }

        /// <summary>An open dialog's texts and buttons (a dialog takes the touches while it is open).</summary>
        public static List<Item> Read(Android.App.Dialog dialog, AlertArguments alert)
        {
            var items = new List<Item>();
            if (dialog != null)
                Walk(dialog.ContentView, items);
            if (alert != null)
            {
                items.Add(new Item { Kind = "alert", Text = string.Join(" — ", new[] { alert.Title, alert.Message }.Where(t => !string.IsNullOrEmpty(t))) });
                foreach (var (text, result) in new[] { (alert.Accept, true), (alert.Cancel, false) }.Where(b => b.Item1 != null))
                    items.Add(new Item { Kind = "button", Text = text, Tap = () => alert.SetResult(result) });
            }
            return items;
        }

        static void Walk(AView view, List<Item> items)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                return;
            if (view is AButton button)
                items.Add(new Item { Kind = "button", Text = button.Text, Tap = () => button.PerformClick() });
            else if (view is TextView text && !string.IsNullOrEmpty(text.Text))
                items.Add(new Item { Kind = "dialog", Text = text.Text });
            else if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    Walk(group.GetChildAt(i), items);
        }

        static void Walk(Element e, List<Item> items)
        {
            if (e is VisualElement visual && !visual.IsVisible)
                return;
            var start = items.Count;
            switch (e)
            {
                case Label label:
                    Add(items, "label", label.FormattedText?.ToString() ?? label.Text, e);
                    break;
                case Xamarin.Forms.Button button:
                    items.Add(new Item { Kind = "button", Text = string.IsNullOrEmpty(button.Text) ? NameOf(button) : button.Text, Element = e,
                        Tap = button.SendClicked });
                    break;
                case InputView input:
                    var placeholder = input.GetType().GetProperty("Placeholder")?.GetValue(input) as string;
                    var names = new[] { placeholder, LastLabel(items, start), input.StyleId }.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()).ToArray();
                    var shown = (input as Entry)?.IsPassword == true ? new string('•', input.Text?.Length ?? 0) : input.Text;
                    items.Add(new Item { Kind = "entry", Text = $"{names.FirstOrDefault()}: \"{shown}\"", Names = names, Element = e,
                        Tap = () => input.Focus() });
                    break;
                case Switch toggle:
                    var name = LastLabel(items, start) ?? toggle.StyleId;
                    items.Add(new Item { Kind = "switch", Text = name + ": " + (toggle.IsToggled ? "on" : "off"), Names = new[] { name }, Element = e,
                        Tap = () => toggle.IsToggled = !toggle.IsToggled });
                    break;
                case WebView web:
                    var html = (web.Source as HtmlWebViewSource)?.Html;
                    Add(items, "web", html != null ? Strip(html) : (web.Source as UrlWebViewSource)?.Url, e);
                    // A touch on the page follows its link: the web view is told it navigates there.
                    var link = Regex.Match(html ?? "", "href=\"([^\"]+)\"");
                    if (link.Success && items.Count > 0 && items[items.Count - 1].Element == e)
                        items[items.Count - 1].Tap = () => ((IWebViewController)web).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, link.Groups[1].Value));
                    break;
                case ListView list:
                    Rows(list, items);
                    break;
                case CarouselView carousel:
                    var all = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    var current = carousel.CurrentItem ?? all.ElementAtOrDefault(carousel.Position);
                    Add(items, "carousel", $"{all.IndexOf(current) + 1}/{all.Count}", e);
                    var template = carousel.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(current, carousel) : carousel.ItemTemplate;
                    if (current != null && template?.CreateContent() is View content)
                    {
                        content.BindingContext = current;
                        Walk(content, items);
                    }
                    break;
                default:
                    foreach (var child in ((IElementController)e).LogicalChildren.ToList())
                        Walk(child, items);
                    break;
            }
            var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap == null || e is Xamarin.Forms.Button)
                return;
            Action touch = () => tap.SendTapped((View)e);
            if (items.Count == start + 1 && items[start].Kind == "label")
            {
                items[start].Kind = "tap";
                items[start].Tap = touch;
            }
            else
                items.Insert(start, new Item { Kind = "tap", Text = Texts(items, start) ?? NameOf(e), Element = e, Tap = touch });
        }

        /// <summary>A list's rows (under their group headers), each selected by a tap on the row.</summary>
        static void Rows(ListView list, List<Item> items)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var groups = list.IsGroupingEnabled ? Enumerable.Range(0, templated.Count).Select(templated.GetGroup).ToList() : new List<ITemplatedItemsList<Cell>> { templated };
            var number = 0;
            for (var g = 0; g < groups.Count; g++)
            {
                if (list.IsGroupingEnabled)
                    Add(items, "group", CellText(groups[g].HeaderContent), list);
                for (var i = 0; i < groups[g].Count; i++)
                {
                    var (group, index, cell) = (g, i, groups[g][i]);
                    items.Add(new Item { Kind = "row " + ++number, Text = CellText(cell), Names = new[] { number.ToString() }, Element = list,
                        Tap = () => list.NotifyRowTapped(group, index, cell) });
                    // A switch in a row is touched on its own, not by selecting the row.
                    var inner = new List<Item>();
                    if (cell is ViewCell view && view.View != null)
                        Walk(view.View, inner);
                    items.AddRange(inner.Where(x => x.Kind == "switch"));
                }
            }
        }

        static string CellText(Cell cell)
        {
            if (cell is TextCell text)
                return string.Join(" | ", new[] { text.Text, text.Detail }.Where(t => !string.IsNullOrEmpty(t)));
            var items = new List<Item>();
            if (cell is ViewCell view && view.View != null)
                Walk(view.View, items);
            return Texts(items, 0) ?? "";
        }

        static void Add(List<Item> items, string kind, string text, Element e)
        {
            if (!string.IsNullOrWhiteSpace(text))
                items.Add(new Item { Kind = kind, Text = text.Trim(), Element = e });
        }

        static string Texts(List<Item> items, int start)
        {
            var texts = items.Skip(start).Where(i => i.Kind == "label" || i.Kind == "button" || i.Kind == "tap").Select(i => i.Text).ToList();
            return texts.Count > 0 ? string.Join(" | ", texts) : null;
        }

        /// <summary>The text of the label just before a field (within the same page), which names it.</summary>
        static string LastLabel(List<Item> items, int before) =>
            items.Take(before).LastOrDefault(i => i.Kind == "label" || i.Kind == "entry" || i.Kind == "switch" || i.Kind == "button") is Item i && i.Kind == "label" ? i.Text : null;

        /// <summary>A view without text goes by the labels or the image it is laid over, else by its StyleId.</summary>
        static string NameOf(Element e)
        {
            var siblings = (e.Parent as Layout<View>)?.Children.Where(c => c != e && c.IsVisible).ToList() ?? new List<View>();
            var labels = siblings.OfType<Label>().Select(l => l.Text).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
            return labels.Count > 0 ? string.Join(" ", labels)
                : siblings.OfType<Image>().Select(i => (i.Source as FileImageSource)?.File).Where(f => f != null).Select(System.IO.Path.GetFileNameWithoutExtension).FirstOrDefault()
                ?? e.StyleId ?? e.AutomationId ?? e.GetType().Name;
        }

        /// <summary>An HTML page's text.</summary>
        public static string Strip(string html) =>
            html == null ? null : Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, @"<(script|style)\b.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "<[^>]+>", " ")), @"\s+", " ").Trim();
    }
}
