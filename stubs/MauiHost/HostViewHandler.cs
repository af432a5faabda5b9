// Stand-in for the phone platform: the platform side of every view and page that is shown. There
// are no native widgets here; like a platform's views, the handler measures and arranges: layouts
// through MAUI's own cross-platform layout code, lists through the rows the host made of their
// templates, and text elements by an estimate of their text (about half an em a character).
using Microsoft.Maui.Handlers;

namespace MauiHost;

public class HostViewHandler : ViewHandler<IView, object>
{
    #region Fields

    private readonly ItemsRealizer _Items;

    #endregion

    #region Life cycle

    public HostViewHandler(ItemsRealizer items)
        : base(new PropertyMapper<IView, HostViewHandler>(), new CommandMapper<IView, HostViewHandler>())
    {
        _Items = items;
    }

    #endregion

    #region Methods

    protected override object CreatePlatformView()
    {
        return new object();
    }

    public override Size GetDesiredSize(double widthConstraint, double heightConstraint)
    {
        var view = VirtualView;
        Size size;
        if (view is ItemsView itemsView)
            size = _Items.Measure(itemsView, widthConstraint, heightConstraint);
        else if (view is ICrossPlatformLayout layout)
            size = layout.CrossPlatformMeasure(widthConstraint, heightConstraint);
        else
            size = MeasureLeaf(view, widthConstraint);

        // MAUI gives NaN for what is not set.
        double width = view.Width >= 0 ? view.Width : size.Width;
        double height = view.Height >= 0 ? view.Height : size.Height;
        width = Math.Min(view.MaximumWidth, Math.Max(double.IsNaN(view.MinimumWidth) ? 0 : view.MinimumWidth, width));
        height = Math.Min(view.MaximumHeight, Math.Max(double.IsNaN(view.MinimumHeight) ? 0 : view.MinimumHeight, height));
        return new Size(Math.Min(width, widthConstraint), Math.Min(height, heightConstraint));
    }

    public override void PlatformArrange(Rect frame)
    {
        var view = VirtualView;
        if (view is ItemsView itemsView)
            _Items.Arrange(itemsView, frame.Size);
        else if (view is ICrossPlatformLayout layout)
            layout.CrossPlatformArrange(new Rect(Point.Zero, frame.Size));
    }

    static Size MeasureLeaf(IView view, double widthConstraint)
    {
        string text = null;
        double fontSize = 14;
        double extraWidth = 0, extraHeight = 0;
        switch (view)
        {
            case Label label:
                text = label.Text;
                fontSize = label.FontSize;
                extraWidth = label.Padding.HorizontalThickness;
                extraHeight = label.Padding.VerticalThickness;
                break;
            case Button button:
                text = button.Text;
                fontSize = button.FontSize;
                extraWidth = 32;
                extraHeight = 24;
                break;
            case InputView input:
                text = string.IsNullOrEmpty(input.Text) ? input.Placeholder : input.Text;
                fontSize = (input as Entry)?.FontSize ?? (input as Editor)?.FontSize ?? 14;
                extraWidth = 16;
                extraHeight = 24;
                break;
            case ActivityIndicator:
                return new Size(48, 48);
            case Switch:
                return new Size(51, 31);
        }
        if (string.IsNullOrEmpty(text))
            return new Size(extraWidth, text == null ? extraHeight : fontSize * 1.25 + extraHeight);

        double lineHeight = fontSize * 1.25;
        double width = text.Length * fontSize * 0.5;
        double available = Math.Max(1, widthConstraint - extraWidth);
        int lines = width <= available ? 1 : (int)Math.Ceiling(width / available);
        return new Size(Math.Min(width, available) + extraWidth, lines * lineHeight + extraHeight);
    }

    #endregion
}
