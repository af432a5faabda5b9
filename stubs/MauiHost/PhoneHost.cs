// Stand-in for the phone platform: the phone that runs 005's app. It provides what the platform
// provides (UI thread, font sizes, screen, IPlatformSpecific and IToast, views' layout), starts the
// app as MAUI's platform head does, shows its window's page with the Mopups popups over it, paints
// the SKGLView render loops, and delivers what a user does: show, tap, type, back, wait, shot.
using System.Text;
using MELNERIO.Mobile.Business;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Mopups.Services;
using MR.Gestures;
using Obviria.Maui;
using Obviria.Maui.Services;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;

namespace MauiHost;

public class PhoneHost
{
    #region Fields

    /// <summary>Height of a NavigationPage's bar, in device-independent units (Android's).</summary>
    public const double NavigationBarHeight = 56;

    private readonly ItemsRealizer _Items = new ItemsRealizer();
    private readonly ScreenTree _Tree;
    private IMauiContext _Context;
    private UiDispatcherTimer _FrameTimer;
    private List<Page> _ShownPopups = new List<Page>();
    private static int _Started;

    #endregion

    #region Properties

    public PhoneSettings Settings { get; private set; }
    public UiDispatcher Dispatcher { get; private set; }
    public MauiApp MauiApp { get; private set; }
    public Application App { get; private set; }
    public Window Window { get; private set; }
    public HostPlatformSpecific PlatformSpecific { get; private set; }
    public ConsoleToast Toast { get; } = new ConsoleToast();
    public HostDialogs Dialogs { get; } = new HostDialogs();

    /// <summary>Where the host writes what goes wrong on the UI thread.</summary>
    public TextWriter Log { get; set; } = Console.Out;

    /// <summary>Screen size in device-independent units.</summary>
    public Size ScreenSize => new Size(Settings.Width / Settings.Dpi, Settings.Height / Settings.Dpi);

    #endregion

    #region Life cycle

    public PhoneHost()
    {
        _Tree = new ScreenTree(_Items);
    }

    /// <summary>
    /// Starts the app. One phone per process: the app keeps its state in statics (Magma,
    /// MauiProgram), as on a phone.
    /// </summary>
    public void Start(PhoneSettings settings)
    {
        if (Interlocked.Exchange(ref _Started, 1) == 1)
            throw new InvalidOperationException("One phone per process: the app keeps its state in statics.");
        Settings = settings;
        PlatformSpecific = new HostPlatformSpecific(settings);
        // MAUI's AppInfo has no implementation on plain net10.0: the phone's is set in its place.
        typeof(AppInfo).GetMethod("SetCurrent", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { new HostAppInfo(PlatformSpecific) });
        Dispatcher = new UiDispatcher { UnhandledException = ex => Log.WriteLine("[ui] " + ex) };
        DispatcherProvider.SetCurrent(new UiDispatcherProvider(Dispatcher));
#pragma warning disable CS0612, CS0618
        DependencyService.Register<IFontNamedSizeService, HostFontNamedSizeService>();
#pragma warning restore CS0612, CS0618
        if (settings.Server != null)
            Magma.ObviriaRootUrl = settings.Server;
        Directory.CreateDirectory(settings.DataFolder);
        // As on a phone, the app's home is its own folder: its Documents folder (the logger's files)
        // is there instead of the machine user's.
        Environment.SetEnvironmentVariable("HOME", settings.DataFolder);
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify));

        Dispatcher.Invoke(() =>
        {
            MauiApp = MauiProgram.CreateMauiApp(services =>
            {
                services.AddSingleton<IPlatformSpecific>(PlatformSpecific);
                services.AddSingleton<IToast>(Toast);
                services.AddSingleton<ITicker>(new UiTicker(Dispatcher));
                Dialogs.Register(services);
            }, settings.DataFolder);

            // As MAUI's platform head: the app from the services, its platform side, its window.
            _Context = new MauiContext(MauiApp.Services);
            App = (Application)MauiApp.Services.GetRequiredService<IApplication>();
            var appHandler = new HostElementHandler();
            appHandler.SetMauiContext(_Context);
            App.Handler = appHandler;
            Window = (Window)((IApplication)App).CreateWindow(new ActivationState(_Context));
            var windowHandler = new HostElementHandler();
            windowHandler.SetMauiContext(_Context);
            Window.Handler = windowHandler;
            ((IWindow)Window).Created();
            ((IWindow)Window).Activated();

            _FrameTimer = new UiDispatcherTimer(Dispatcher) { Interval = TimeSpan.FromMilliseconds(1000.0 / Math.Max(1, settings.Fps)) };
            _FrameTimer.Tick += (s, e) => Frame();
            _FrameTimer.Start();
            Frame();
        });
    }

    public void Start(params string[] args)
    {
        Start(PhoneSettings.Parse(args));
    }

    #endregion

    #region Screen

    /// <summary>The page the user sees under the popups: the window's page, inside its NavigationPage.</summary>
    public Page CurrentPage
    {
        get
        {
            Page page = Window?.Page;
            while (page is NavigationPage navigation && navigation.CurrentPage != null)
                page = navigation.CurrentPage;
            return page;
        }
    }

    /// <summary>What is shown, bottom first: the current page, then the popups.</summary>
    public IReadOnlyList<Page> Surfaces
    {
        get
        {
            var surfaces = new List<Page>();
            if (CurrentPage != null)
                surfaces.Add(CurrentPage);
            surfaces.AddRange(MopupService.Instance.PopupStack);
            return surfaces;
        }
    }

    /// <summary>One frame (UI thread): lays out what is shown, then paints the render loops.</summary>
    void Frame()
    {
        try
        {
            SubscribeDialogs();
            ShowPopups();
            var surfaces = Surfaces;
            foreach (var surface in surfaces)
                Layout(surface);
            foreach (var surface in surfaces)
                foreach (var (element, _) in _Tree.Walk(surface, true))
                    if (element is SKGLView glView && glView.HasRenderLoop)
                        glView.InvalidateSurface();
        }
        catch (Exception ex)
        {
            Log.WriteLine("[frame] " + ex);
        }
    }

    /// <summary>Popups get Appearing when pushed and Disappearing when popped, as Mopups gives them.</summary>
    void ShowPopups()
    {
        var popups = MopupService.Instance.PopupStack.Cast<Page>().ToList();
        foreach (var gone in _ShownPopups.Except(popups))
            gone.SendDisappearing();
        foreach (var added in popups.Except(_ShownPopups))
            added.SendAppearing();
        _ShownPopups = popups;
    }

    /// <summary>
    /// The window's alerts reach the platform once MAUI subscribed its AlertManager to it, which it
    /// does when the window's page gets a handler; the root NavigationPage has none here (MAUI then
    /// navigates by itself), so the host subscribes it, and marks that page platform-enabled so that
    /// its own dialogs are shown rather than queued.
    /// </summary>
    void SubscribeDialogs()
    {
        const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;
        var alertManager = typeof(Window).GetProperty("AlertManager", flags).GetValue(Window);
        if (alertManager.GetType().GetProperty("Subscription", flags).GetValue(alertManager) == null)
            alertManager.GetType().GetMethod("Subscribe", flags).Invoke(alertManager, null);
        var platformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", flags);
        if (Window.Page != null && !(bool)platformEnabled.GetValue(Window.Page))
            platformEnabled.SetValue(Window.Page, true);
    }

    /// <summary>Gives the views of a page their platform side, makes its list rows and lays it out on the screen.</summary>
    void Layout(Page page)
    {
        // Rows may hold lists, whose rows are made on the next round.
        for (int round = 0; round < 4; round++)
        {
            bool changed = false;
            foreach (var (element, _) in _Tree.Walk(page, false))
            {
                if (element is VisualElement visual && visual.Handler is not HostViewHandler && element is not NavigationPage)
                {
                    var handler = new HostViewHandler(_Items);
                    handler.SetMauiContext(_Context);
                    visual.Handler = handler;
                }
                if (element is ItemsView itemsView)
                    changed |= _Items.Update(itemsView);
            }
            if (!changed)
                break;
        }

        var screen = new Rect(Point.Zero, ScreenSize);
        if (page.Parent is NavigationPage && NavigationPage.GetHasNavigationBar(page) && !MopupService.Instance.PopupStack.Contains(page))
            screen = new Rect(0, 0, screen.Width, screen.Height - NavigationBarHeight);
        IView view = page;
        view.Measure(screen.Width, screen.Height);
        view.Arrange(screen);

        foreach (var (element, _) in _Tree.Walk(page, false))
        {
            if (element is SKRasterSurfaceView canvas && canvas.Width > 0 && canvas.Height > 0)
            {
                var size = new SKSizeI((int)Math.Round(canvas.Width * Settings.Dpi), (int)Math.Round(canvas.Height * Settings.Dpi));
                if (canvas.SurfaceSize != size)
                {
                    canvas.SurfaceSize = size;
                    canvas.InvalidateSurface();
                }
            }
        }
    }

    #endregion

    #region Commands

    /// <summary>The current page: type, title, toolbar, then what its visible elements and list rows show, popups after.</summary>
    public string Show()
    {
        return Dispatcher.Invoke(() =>
        {
            Frame();
            var text = new StringBuilder();
            var page = CurrentPage;
            if (page == null)
                return "(no page)";
            var navigation = page.Parent as NavigationPage;
            text.Append($"Page {page.GetType().Name}");
            if (!string.IsNullOrEmpty(page.Title))
                text.Append($" \"{page.Title}\"");
            if (navigation != null)
                text.Append($" (navigation depth {navigation.Navigation.NavigationStack.Count})");
            text.AppendLine();
            var toolbar = page.ToolbarItems.Where(t => t.IsEnabled).Select(t => $"[{t.Text}]").ToList();
            if (toolbar.Count > 0)
                text.AppendLine("  Toolbar: " + string.Join(" ", toolbar));
            Describe(page, text);
            foreach (var popup in MopupService.Instance.PopupStack)
            {
                text.AppendLine($"Popup {popup.GetType().Name}");
                Describe(popup, text);
            }
            foreach (var dialog in Dialogs.Open)
                text.AppendLine(dialog.ToString());
            return text.ToString().TrimEnd();
        });
    }

    void Describe(Page surface, StringBuilder text)
    {
        var names = _Tree.Names(surface);
        var rowNumbers = new Dictionary<Element, int>();
        // Indented by the number of printed parents.
        var levels = new Dictionary<Element, int> { [surface] = 0 };
        foreach (var (element, _) in _Tree.Walk(surface, true))
        {
            if (element is ItemsView itemsView)
            {
                int number = itemsView is CarouselView carousel ? carousel.Position + 1 : 1;
                foreach (var row in _Items.GetShownRows(itemsView))
                    rowNumbers[row] = number++;
            }
            string line = _Tree.Describe(element);
            if (rowNumbers.TryGetValue(element, out int rowNumber))
                line = $"- row {rowNumber}" + (line == null ? "" : ": " + line);
            int level = element.Parent != null && levels.TryGetValue(element.Parent, out int parentLevel) ? parentLevel : 0;
            levels[element] = line == null ? level : level + 1;
            if (line == null)
                continue;
            if (names.TryGetValue(element, out var name))
                line += " #" + name;
            if (element is SKRasterSurfaceView)
                line += $" at {ScreenTree.ScreenBounds(element).X:0},{ScreenTree.ScreenBounds(element).Y:0}";
            text.Append(' ', 2 + 2 * level).AppendLine(line);
        }
    }

    /// <summary>
    /// Taps what shows TEXT (a text, an x:Name, an image name, a toolbar item), or the point "X,Y"
    /// (device-independent units from the screen's top-left): the innermost visible element there gets
    /// the tap, then its parents, as a finger would.
    /// </summary>
    public string Tap(string target)
    {
        return Dispatcher.Invoke(() =>
        {
            Frame();
            var dialog = Dialogs.Open.LastOrDefault();
            if (dialog != null)
            {
                var button = dialog.Buttons.FirstOrDefault(b => string.Equals(b, target, StringComparison.OrdinalIgnoreCase))
                    ?? dialog.Buttons.FirstOrDefault(b => b.Contains(target, StringComparison.OrdinalIgnoreCase));
                if (button == null)
                    return $"no [{target}] in the dialog \"{dialog.Title}\"";
                Dialogs.Answer(dialog, button);
                return $"answered [{button}]";
            }
            var surfaces = Surfaces;
            if (surfaces.Count == 0)
                return "no page";
            // A popup covers the screen: it takes the taps.
            var surface = surfaces[^1];

            if (TryParsePoint(target, out var point))
            {
                var hit = HitTest(surface, point);
                return hit == null ? $"nothing at {target}" : DeliverTap(hit, point);
            }

            if (surface == CurrentPage)
            {
                var item = surface.ToolbarItems.FirstOrDefault(t => string.Equals(t.Text, target, StringComparison.OrdinalIgnoreCase));
                if (item != null)
                {
                    ((IMenuItemController)item).Activate();
                    return $"tapped toolbar item [{item.Text}]";
                }
            }

            var element = Find(surface, target);
            if (element == null)
                return $"no \"{target}\" on the screen";
            var bounds = ScreenTree.ScreenBounds(element);
            return DeliverTap(element, bounds.Center);
        });
    }

    Element Find(Page surface, string target)
    {
        var names = _Tree.Names(surface);
        var elements = _Tree.Walk(surface, true).Select(e => e.Element).ToList();
        bool Matches(Element e, Func<string, bool> test) => _Tree.Keys(e, names).Any(k => k != null && test(k.Trim()));
        return elements.FirstOrDefault(e => Matches(e, k => string.Equals(k, target, StringComparison.OrdinalIgnoreCase)))
            ?? elements.FirstOrDefault(e => Matches(e, k => k.Contains(target, StringComparison.OrdinalIgnoreCase)));
    }

    /// <summary>
    /// The innermost, topmost visible element under point: the last one in drawing order (parents
    /// before children, later siblings over earlier ones), input-transparent ones and theirs left out.
    /// </summary>
    Element HitTest(Page surface, Point point)
    {
        Element hit = null;
        var transparent = new HashSet<Element>();
        foreach (var (element, _) in _Tree.Walk(surface, true))
        {
            if (element.Parent != null && transparent.Contains(element.Parent) || element is VisualElement { InputTransparent: true } && element != surface)
            {
                transparent.Add(element);
                continue;
            }
            if (ScreenTree.ScreenBounds(element).Contains(point))
                hit = element;
        }
        return hit;
    }

    /// <summary>
    /// A finger down, up and tap at point on element: gesture views get Down/Up (innermost first,
    /// until one handles it); the tap goes up from element to the first that takes it: a button's
    /// click, an input's focus, a switch, tap recognizers, a list row's selection, gesture views'
    /// Tapped (up to the one that sets Handled).
    /// </summary>
    string DeliverTap(Element element, Point point)
    {
        var path = new List<Element>();
        for (var e = element; e != null && e is not NavigationPage && e is not Microsoft.Maui.Controls.Window; e = e.Parent)
            path.Add(e);

        Point Relative(Element e) => new Point(point.X - ScreenTree.ScreenBounds(e).X, point.Y - ScreenTree.ScreenBounds(e).Y);

        foreach (var gesture in path.OfType<IGestureView>())
        {
            var down = new DownUpEventArgs(new[] { Relative((Element)gesture) });
            gesture.RaiseDown(down);
            if (down.Handled)
                break;
        }

        var result = new List<string>();
        foreach (var e in path)
        {
            if (e is VisualElement { IsEnabled: false })
                continue;
            if (e is IButton button && (e is Microsoft.Maui.Controls.Button || e is ImageButton))
            {
                result.Add("clicked " + _Tree.Describe(e));
                button.Pressed();
                button.Released();
                button.Clicked();
                break;
            }
            if (e is InputView input)
            {
                Focus(input);
                result.Add("focused " + _Tree.Describe(e));
                break;
            }
            if (e is Switch toggle)
            {
                toggle.IsToggled = !toggle.IsToggled;
                result.Add("switched to " + _Tree.Describe(e));
                break;
            }
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                    SendTapped(recognizer, view, Relative(view));
                result.Add($"tapped {e.GetType().Name}");
                break;
            }
            if (e.Parent is SelectableItemsView list && list.SelectionMode != SelectionMode.None && _Items.GetRows(list).Contains(e))
            {
                if (list.SelectionMode == SelectionMode.Single)
                    list.SelectedItem = e.BindingContext;
                else
                    list.SelectedItems.Add(e.BindingContext);
                result.Add($"selected row {_Items.GetRows(list).ToList().IndexOf((View)e) + 1} of {list.GetType().Name}");
                break;
            }
            if (e is IGestureView gesture)
            {
                var tap = new TapEventArgs(Relative(e));
                gesture.RaiseTapped(tap);
                result.Add($"tapped {e.GetType().FullName} at {tap.Center.X:0},{tap.Center.Y:0}");
                if (tap.Handled)
                    break;
            }
        }

        foreach (var gesture in path.OfType<IGestureView>())
        {
            var up = new DownUpEventArgs(new[] { Relative((Element)gesture) });
            gesture.RaiseUp(up);
            if (up.Handled)
                break;
        }

        return result.Count == 0 ? $"{_Tree.Describe(element) ?? element.GetType().Name} takes no tap" : string.Join("; ", result);
    }

    static void SendTapped(TapGestureRecognizer recognizer, View view, Point position)
    {
        // MAUI raises Tapped from the platform's gesture handling, through this internal method.
        var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        Func<IElement, Point?> getPosition = relativeTo => relativeTo == null || relativeTo == view ? position : (Point?)null;
        send.Invoke(recognizer, new object[] { view, getPosition });
    }

    void Focus(InputView input)
    {
        foreach (var surface in Surfaces)
            foreach (var (element, _) in _Tree.Walk(surface, false))
                if (element is VisualElement other && other != input && other.IsFocused)
                    ((IView)other).IsFocused = false;
        ((IView)input).IsFocused = true;
    }

    /// <summary>Types text into the focused Entry or Editor, else into the first empty one (which gets the focus).</summary>
    public string Type(string text)
    {
        return Dispatcher.Invoke(() =>
        {
            Frame();
            var dialog = Dialogs.Open.LastOrDefault();
            if (dialog != null)
            {
                if (!dialog.HasInput)
                    return $"the dialog \"{dialog.Title}\" takes no text";
                dialog.Input = text;
                return $"typed into the dialog \"{dialog.Title}\"";
            }
            var surface = Surfaces.LastOrDefault();
            if (surface == null)
                return "no page";
            var inputs = _Tree.Walk(surface, true).Select(e => e.Element).OfType<InputView>().ToList();
            var input = inputs.FirstOrDefault(i => i.IsFocused) ?? inputs.FirstOrDefault(i => string.IsNullOrEmpty(i.Text)) ?? inputs.FirstOrDefault();
            if (input == null)
                return "no Entry or Editor on the screen";
            if (!input.IsFocused)
                Focus(input);
            input.Text = text;
            return "typed into " + _Tree.Describe(input);
        });
    }

    /// <summary>The back button: cancels the top dialog, closes the top popup, else goes to the page's back handling (NavigationPage pops).</summary>
    public string Back()
    {
        return Dispatcher.Invoke(() =>
        {
            var dialog = Dialogs.Open.LastOrDefault();
            if (dialog != null)
            {
                Dialogs.Answer(dialog, null);
                return $"cancelled the dialog \"{dialog.Title}\"";
            }
            var popup = MopupService.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                    MopupService.Instance.PopAllAsync();
                return $"closed popup {popup.GetType().Name}";
            }
            var page = CurrentPage;
            if (Window.Page.SendBackButtonPressed())
                return $"back from {page?.GetType().Name}";
            return $"{page?.GetType().Name} is the first page: back would leave the app";
        });
    }

    /// <summary>Lets the app run for ms milliseconds (the UI thread keeps its queue, timers and frames going).</summary>
    public void Wait(int ms)
    {
        Thread.Sleep(ms);
        Dispatcher.WaitIdle();
    }

    /// <summary>Saves the canvases shown (SKCanvasView, SKGLView) as PNG files in folder; returns their names.</summary>
    public string Shot(string folder)
    {
        Directory.CreateDirectory(folder);
        return Dispatcher.Invoke(() =>
        {
            Frame();
            var lines = new List<string>();
            var names = new Dictionary<string, int>();
            foreach (var surface in Surfaces)
            {
                var xNames = _Tree.Names(surface);
                foreach (var (element, _) in _Tree.Walk(surface, true))
                {
                    if (element is not SKRasterSurfaceView canvas)
                        continue;
                    using var image = canvas.Snapshot();
                    if (image == null)
                        continue;
                    string name = $"{surface.GetType().Name}_{(xNames.TryGetValue(element, out var n) ? n : canvas.GetType().Name)}";
                    names[name] = names.TryGetValue(name, out int count) ? count + 1 : 1;
                    if (names[name] > 1)
                        name += "_" + names[name];
                    string path = Path.Combine(folder, name + ".png");
                    using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                    using (var file = File.Create(path))
                        data.SaveTo(file);
                    lines.Add($"{path} {image.Width}x{image.Height} px, {CountColours(image)} colours");
                }
            }
            return lines.Count == 0 ? "no canvas on the screen" : string.Join(Environment.NewLine, lines);
        });
    }

    static int CountColours(SKImage image)
    {
        using var bitmap = SKBitmap.FromImage(image);
        var colours = new HashSet<uint>();
        for (int y = 0; y < bitmap.Height; y += 2)
            for (int x = 0; x < bitmap.Width; x += 2)
                if (colours.Add((uint)bitmap.GetPixel(x, y)) && colours.Count >= 10000)
                    return colours.Count;
        return colours.Count;
    }

    /// <summary>
    /// Runs one typed command (show, tap TEXT, type TEXT, back, wait MS, shot FOLDER) and returns
    /// what it printed. tap, type and back then let the app run 500 ms.
    /// </summary>
    public string RunCommand(string line)
    {
        line = line.Trim();
        int space = line.IndexOf(' ');
        string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
        string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (command)
        {
            case "":
                return "";
            case "show":
                return Show();
            case "tap":
                var tapped = Tap(argument);
                Wait(500);
                return tapped;
            case "type":
                var typed = Type(argument);
                Wait(500);
                return typed;
            case "back":
                var back = Back();
                Wait(500);
                return back;
            case "wait":
                Wait(int.Parse(argument));
                return "";
            case "shot":
                return Shot(argument.Length == 0 ? "." : argument);
            default:
                return "commands: show, tap TEXT|X,Y, type TEXT, back, wait MS, shot FOLDER, quit";
        }
    }

    static bool TryParsePoint(string text, out Point point)
    {
        point = default;
        var parts = text.Split(',');
        if (parts.Length != 2
            || !double.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double x)
            || !double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double y))
            return false;
        point = new Point(x, y);
        return true;
    }

    #endregion
}
