// Stand-in for the phone platform: one of the app's dialogs (alert, action sheet, prompt) on the
// screen, until the user taps one of its buttons (or goes back, which cancels it).
namespace MauiHost;

public class HostDialog
{
    #region Fields

    private readonly Action<string, string> _Answer;

    #endregion

    #region Properties

    public string Kind { get; }
    public string Title { get; }
    public string Message { get; }

    /// <summary>The buttons, in the order shown; Cancel is the one that back taps.</summary>
    public IReadOnlyList<string> Buttons { get; }
    public string Cancel { get; }

    /// <summary>The text typed in a prompt.</summary>
    public string Input { get; set; }
    public bool HasInput { get; }

    #endregion

    #region Life cycle

    /// <param name="answer">Called with the button tapped (null when cancelled) and the input.</param>
    public HostDialog(string kind, string title, string message, IEnumerable<string> buttons, string cancel, bool hasInput, string input, Action<string, string> answer)
    {
        Kind = kind;
        Title = title;
        Message = message;
        Buttons = buttons.Where(b => !string.IsNullOrEmpty(b)).ToList();
        Cancel = cancel;
        HasInput = hasInput;
        Input = input;
        _Answer = answer;
    }

    #endregion

    #region Methods

    public void Answer(string button)
    {
        _Answer(button, Input);
    }

    public override string ToString()
    {
        string text = $"{Kind} \"{Title}\"";
        if (!string.IsNullOrEmpty(Message))
            text += $": \"{Message}\"";
        if (HasInput)
            text += $" input \"{Input}\"";
        return text + " " + string.Join(" ", Buttons.Select(b => $"[{b}]"));
    }

    #endregion
}
