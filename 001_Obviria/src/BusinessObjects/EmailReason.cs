namespace Obviria.BusinessObjects
{
    /// <summary>
    /// Why the back-end's IServerDownAlerter sends an alert e-mail.
    /// </summary>
    public class EmailReason
    {
    }
}
