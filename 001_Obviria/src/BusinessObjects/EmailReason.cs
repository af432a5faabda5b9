namespace Obviria.BusinessObjects
{
    /// <summary>
    /// Why the back-end's IServerDownAlerter sends an alert e-mail; no member is used in this repository.
    /// </summary>
    public class EmailReason
    {
    }
}
