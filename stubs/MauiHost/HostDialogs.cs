// Stand-in for the phone platform: the dialogs that pages open (DisplayAlert, DisplayActionSheet,
// DisplayPromptAsync). MAUI asks the platform for them through keyed services; the host keeps them
// open, topmost last, until the user answers.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;

namespace MauiHost;

public class HostDialogs
{
    #region Fields

    private readonly List<HostDialog> _Open = new List<HostDialog>();

    #endregion

    #region Properties

    /// <summary>The dialogs shown, topmost last.</summary>
    public IReadOnlyList<HostDialog> Open
    {
        get
        {
            lock (_Open)
                return _Open.ToList();
        }
    }

    #endregion

    #region Methods

    /// <summary>Registers the dialogs with MAUI (the keys are those MAUI's AlertManager looks up).</summary>
    public void Register(IServiceCollection services)
    {
        services.AddKeyedSingleton<Func<Page, AlertArguments, Task<bool>>>("Microsoft.Maui.Controls.DisplayAlert", (s, k) => Alert);
        services.AddKeyedSingleton<Func<Page, ActionSheetArguments, Task<string>>>("Microsoft.Maui.Controls.DisplayActionSheet", (s, k) => ActionSheet);
        services.AddKeyedSingleton<Func<Page, PromptArguments, Task<string>>>("Microsoft.Maui.Controls.DisplayPrompt", (s, k) => Prompt);
    }

    Task<bool> Alert(Page page, AlertArguments arguments)
    {
        var done = new TaskCompletionSource<bool>();
        Add(new HostDialog("Alert", arguments.Title, arguments.Message, new[] { arguments.Accept, arguments.Cancel }, arguments.Cancel, false, null,
            (button, input) => done.TrySetResult(button != null && button == arguments.Accept)));
        return done.Task;
    }

    Task<string> ActionSheet(Page page, ActionSheetArguments arguments)
    {
        var done = new TaskCompletionSource<string>();
        var buttons = new List<string> { arguments.Destruction };
        buttons.AddRange(arguments.Buttons ?? Enumerable.Empty<string>());
        buttons.Add(arguments.Cancel);
        Add(new HostDialog("ActionSheet", arguments.Title, null, buttons, arguments.Cancel, false, null,
            (button, input) => done.TrySetResult(button ?? arguments.Cancel)));
        return done.Task;
    }

    Task<string> Prompt(Page page, PromptArguments arguments)
    {
        var done = new TaskCompletionSource<string>();
        Add(new HostDialog("Prompt", arguments.Title, arguments.Message, new[] { arguments.Accept, arguments.Cancel }, arguments.Cancel, true, arguments.InitialValue,
            (button, input) => done.TrySetResult(button == arguments.Accept ? input : null)));
        return done.Task;
    }

    void Add(HostDialog dialog)
    {
        lock (_Open)
            _Open.Add(dialog);
    }

    /// <summary>Answers the top dialog with button (null cancels) and closes it.</summary>
    public void Answer(HostDialog dialog, string button)
    {
        lock (_Open)
            _Open.Remove(dialog);
        dialog.Answer(button);
    }

    #endregion
}
