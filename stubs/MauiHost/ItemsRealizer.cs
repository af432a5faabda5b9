// Stand-in for the phone platform: the rows of lists (CollectionView, CarouselView). A phone's list
// makes a view from ItemTemplate for each item of ItemsSource, binds it to the item and adds it as
// the list's logical child; the host does the same for every item (no recycling, no scrolling), and
// stacks the rows when the list is laid out. A carousel shows the row at its Position.
using System.Collections;
using System.Runtime.CompilerServices;

namespace MauiHost;

public class ItemsRealizer
{
    #region Types

    class Rows
    {
        public object Source;
        public List<object> Items = new List<object>();
        public List<View> Views = new List<View>();
    }

    #endregion

    #region Fields

    private readonly ConditionalWeakTable<ItemsView, Rows> _Rows = new ConditionalWeakTable<ItemsView, Rows>();

    #endregion

    #region Methods

    /// <summary>The row views of the list, in item order (empty before Update).</summary>
    public IReadOnlyList<View> GetRows(ItemsView itemsView)
    {
        return _Rows.TryGetValue(itemsView, out var rows) ? rows.Views : Array.Empty<View>();
    }

    /// <summary>The rows that are on screen: all of a list, the current one of a carousel.</summary>
    public IEnumerable<View> GetShownRows(ItemsView itemsView)
    {
        var rows = GetRows(itemsView);
        if (itemsView is CarouselView carousel)
            return carousel.Position >= 0 && carousel.Position < rows.Count ? new[] { rows[carousel.Position] } : Array.Empty<View>();
        return rows;
    }

    /// <summary>Makes the rows again when the items changed; true when it did.</summary>
    public bool Update(ItemsView itemsView)
    {
        bool isNew = !_Rows.TryGetValue(itemsView, out var rows);
        if (isNew)
        {
            rows = new Rows();
            _Rows.Add(itemsView, rows);
            itemsView.ScrollToRequested += ItemsView_ScrollToRequested;
        }

        var items = itemsView.ItemsSource is IEnumerable source ? source.Cast<object>().ToList() : new List<object>();
        if (!isNew && ReferenceEquals(rows.Source, itemsView.ItemsSource) && rows.Items.SequenceEqual(items, ReferenceEqualityComparer.Instance))
            return false;

        foreach (var view in rows.Views)
            itemsView.RemoveLogicalChild(view);
        rows.Source = itemsView.ItemsSource;
        rows.Items = items;
        rows.Views = items.Select(item => CreateRow(itemsView, item)).ToList();
        return true;
    }

    public Size Measure(ItemsView itemsView, double widthConstraint, double heightConstraint)
    {
        if (itemsView is CarouselView)
            return new Size(double.IsInfinity(widthConstraint) ? 0 : widthConstraint, double.IsInfinity(heightConstraint) ? 0 : heightConstraint);

        bool horizontal = IsHorizontal(itemsView);
        double spacing = Spacing(itemsView);
        double width = 0, height = 0;
        foreach (var row in GetRows(itemsView).Where(r => r.IsVisible))
        {
            var size = horizontal ? ((IView)row).Measure(double.PositiveInfinity, heightConstraint) : ((IView)row).Measure(widthConstraint, double.PositiveInfinity);
            if (horizontal) { width += size.Width + spacing; height = Math.Max(height, size.Height); }
            else { height += size.Height + spacing; width = Math.Max(width, size.Width); }
        }
        return new Size(width, height);
    }

    public void Arrange(ItemsView itemsView, Size size)
    {
        var rows = GetRows(itemsView);
        if (itemsView is CarouselView)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                ((IView)rows[i]).Measure(size.Width, size.Height);
                ((IView)rows[i]).Arrange(new Rect(i * size.Width, 0, size.Width, size.Height));
            }
            return;
        }

        bool horizontal = IsHorizontal(itemsView);
        double spacing = Spacing(itemsView);
        double position = 0;
        foreach (var row in rows.Where(r => r.IsVisible))
        {
            IView view = row;
            var desired = horizontal ? view.Measure(double.PositiveInfinity, size.Height) : view.Measure(size.Width, double.PositiveInfinity);
            if (horizontal)
            {
                view.Arrange(new Rect(position, 0, desired.Width, size.Height));
                position += desired.Width + spacing;
            }
            else
            {
                view.Arrange(new Rect(0, position, size.Width, desired.Height));
                position += desired.Height + spacing;
            }
        }
    }

    View CreateRow(ItemsView itemsView, object item)
    {
        var view = itemsView.ItemTemplate?.CreateContent() as View ?? new Label { Text = item?.ToString() };
        itemsView.AddLogicalChild(view);
        view.BindingContext = item;
        return view;
    }

    static bool IsHorizontal(ItemsView itemsView)
    {
        return (itemsView as StructuredItemsView)?.ItemsLayout is ItemsLayout { Orientation: ItemsLayoutOrientation.Horizontal };
    }

    static double Spacing(ItemsView itemsView)
    {
        return (itemsView as StructuredItemsView)?.ItemsLayout is LinearItemsLayout linear ? linear.ItemSpacing : 0;
    }

    /// <summary>A carousel asked to show another item moves there (MAUI leaves that to the platform).</summary>
    static void ItemsView_ScrollToRequested(object sender, ScrollToRequestEventArgs e)
    {
        if (sender is CarouselView carousel && e.Mode == ScrollToMode.Position)
            carousel.Position = e.Index;
    }

    #endregion
}
