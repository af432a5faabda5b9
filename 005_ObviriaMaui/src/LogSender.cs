/*
 * Builds one message to SupportAddress, attaches each file MobileLogger.GetLastLogFiles returns,
 * and opens it for the user; any exception is written to Logger instead of reaching the caller.
 */
using MELNERIO.Mobile.Business;
using Obviria.Core.Data;

namespace Obviria.Maui;

/// <summary>
/// Sends the mobile logger's last files to support through the phone's e-mail app.
/// </summary>
public static class LogSender
{
    public static string SupportAddress = "contact@mail.example";

    public static async Task SendLogByEmail()
    {
        try
        {
            var message = new EmailMessage
            {
                Subject = "Obviria logs",
                Body = "Logs of " + DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                To = new List<string> { SupportAddress },
            };
            foreach (string file in MobileLogger.GetLastLogFiles())
                message.Attachments!.Add(new EmailAttachment(file));
            // ComposeAsync only opens the device's mail editor, so the user still chooses whether
            // to send.
            await Email.Default.ComposeAsync(message);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "LogSender.SendLogByEmail");
        }
    }
}
