namespace Obviria.Maui.Views;

public static class ColorAnimationExtensions
{
    /// <summary>
    /// Animates from the element's background colour to color over length milliseconds, giving
    /// each step to callback; true when it was cancelled.
    /// </summary>
    public static Task<bool> BackgroundColorTo(this VisualElement element, Color color, Action<Color> callback, uint length = 250, Easing? easing = null)
    {
        Color from = element.BackgroundColor ?? Colors.Transparent;
        var done = new TaskCompletionSource<bool>();
        element.Animate(nameof(BackgroundColorTo),
            t => callback(new Color(
                (float)(from.Red + (color.Red - from.Red) * t),
                (float)(from.Green + (color.Green - from.Green) * t),
                (float)(from.Blue + (color.Blue - from.Blue) * t),
                (float)(from.Alpha + (color.Alpha - from.Alpha) * t))),
            16, length, easing, (t, cancelled) => done.SetResult(cancelled));
        return done.Task;
    }
}
