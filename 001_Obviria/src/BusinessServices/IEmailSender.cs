/*
 * Declares sending an email asynchronously with a bool result. The sender name and address have
 * defaults, so callers may pass only recipient, title and body.
 */
using System.Threading.Tasks;

namespace Obviria.BusinessServices
{
    public interface IEmailSender
    {
        Task<bool> SendEmailAsync(string destinataire, string title, string body, string senderName = "Support Obviria", string senderEmail = "contact@mail.example");
    }
}
