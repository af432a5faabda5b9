// Stand-in for the phone platform: what is on the screen. Walks the views of a shown page or popup
// (list rows included), tells which are visible, where they are (device-independent units, from the
// screen's top-left), what they show, and their x:Name in the XAML class that holds them.
using System.Reflection;
using MR.Gestures;
using Obviria.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace MauiHost;

public class ScreenTree
{
    #region Fields

    private readonly ItemsRealizer _Items;

    #endregion

    #region Life cycle

    public ScreenTree(ItemsRealizer items)
    {
        _Items = items;
    }

    #endregion

    #region Methods

    /// <summary>The children of element: its visual children, or a list's rows (all, or only those shown).</summary>
    public IEnumerable<Element> Children(Element element, bool shownOnly)
    {
        if (element is ItemsView itemsView)
            return shownOnly ? _Items.GetShownRows(itemsView) : _Items.GetRows(itemsView);
        if (element is IVisualTreeElement tree)
            return tree.GetVisualChildren().OfType<Element>();
        return Enumerable.Empty<Element>();
    }

    /// <summary>element and all below it, parents first (children in drawing order).</summary>
    public IEnumerable<(Element Element, int Depth)> Walk(Element root, bool shownOnly)
    {
        var stack = new Stack<(Element, int)>();
        stack.Push((root, 0));
        while (stack.Count > 0)
        {
            var (element, depth) = stack.Pop();
            if (shownOnly && element is VisualElement visual && !IsShownSelf(visual))
                continue;
            yield return (element, depth);
            foreach (var child in Children(element, shownOnly).Reverse())
                stack.Push((child, depth + 1));
        }
    }

    public static bool IsShownSelf(VisualElement visual)
    {
        return visual.IsVisible && visual.Opacity > 0;
    }

    /// <summary>The element's rectangle on the screen, from the frames of its parents up to root.</summary>
    public static Rect ScreenBounds(Element element)
    {
        double x = 0, y = 0;
        var frame = (element as VisualElement)?.Frame ?? Rect.Zero;
        for (var e = element; e != null && e is not NavigationPage && e is not Window; e = e.Parent)
        {
            if (e is VisualElement visual)
            {
                x += visual.Frame.X + visual.TranslationX;
                y += visual.Frame.Y + visual.TranslationY;
            }
            if (e.Parent is Microsoft.Maui.Controls.ScrollView scroll)
            {
                x -= scroll.ScrollX;
                y -= scroll.ScrollY;
            }
            if (e is Page)
                break;
        }
        return new Rect(x, y, frame.Width, frame.Height);
    }

    /// <summary>The x:Name of each named element, read from the fields that the XAML classes generate.</summary>
    public Dictionary<Element, string> Names(Element root)
    {
        var names = new Dictionary<Element, string>();
        foreach (var (element, _) in Walk(root, false))
        {
            var type = element.GetType();
            if (type.Assembly != typeof(MauiProgram).Assembly)
                continue;
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(element) is Element named && named != element)
                    names.TryAdd(named, field.Name);
        }
        return names;
    }

    /// <summary>What the element shows, null for what shows nothing worth reading (layouts, images, boxes).</summary>
    public string Describe(Element element)
    {
        switch (element)
        {
            case Label label:
                return string.IsNullOrEmpty(label.Text) ? null : $"Label \"{label.Text}\"";
            case Microsoft.Maui.Controls.Button button:
                return $"Button \"{button.Text}\"" + (button.ImageSource != null ? $" [{SourceName(button.ImageSource)}]" : "");
            case ImageButton imageButton:
                return $"ImageButton [{ImageButtonName(imageButton)}]";
            case InputView input:
                return $"{input.GetType().Name} \"{input.Text}\"" + (string.IsNullOrEmpty(input.Placeholder) ? "" : $" (placeholder \"{input.Placeholder}\")") + (input.IsFocused ? " (focused)" : "");
            case Switch toggle:
                return "Switch " + (toggle.IsToggled ? "on" : "off");
            case ActivityIndicator spinner:
                return spinner.IsRunning ? "(busy)" : null;
            case SKRasterSurfaceView canvas:
                var image = canvas.Snapshot();
                return $"{canvas.GetType().Name} {canvas.Width:0}x{canvas.Height:0}" + (image == null ? " (not drawn)" : $" (drawn {image.Width}x{image.Height} px)");
            case ItemsView itemsView:
                int count = _Items.GetRows(itemsView).Count;
                return itemsView is CarouselView carousel ? $"{itemsView.GetType().Name} ({count} items, showing {carousel.Position + 1})" : $"{itemsView.GetType().Name} ({count} rows)";
        }
        return null;
    }

    /// <summary>The texts that `tap TEXT` matches on element.</summary>
    public IEnumerable<string> Keys(Element element, Dictionary<Element, string> names)
    {
        if (names.TryGetValue(element, out var name))
            yield return name;
        switch (element)
        {
            case Label label: yield return label.Text; break;
            case Microsoft.Maui.Controls.Button button:
                yield return button.Text;
                if (button.ImageSource != null) yield return SourceName(button.ImageSource);
                break;
            case ImageButton imageButton: yield return ImageButtonName(imageButton); break;
            case InputView input:
                yield return input.Text;
                yield return input.Placeholder;
                break;
        }
    }

    static string ImageButtonName(ImageButton imageButton)
    {
        if (imageButton is EmbeddedImageButton embedded && embedded.EmbeddedImagePath?.Contains('#') == true)
            return embedded.EmbeddedImagePath.Split('#')[1].Split('.').Reverse().Skip(1).First();
        return SourceName(imageButton.Source);
    }

    static string SourceName(ImageSource source)
    {
        return source is FileImageSource file ? file.File : source?.GetType().Name;
    }

    #endregion
}
